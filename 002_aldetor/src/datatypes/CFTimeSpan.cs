/*
 * A span of time that the balancing data gives as whole days, hours, minutes and seconds; Timespan
 * joins them into one TimeSpan. Used for boost durations, offline earning phases and the time of
 * day of a notification (days ahead plus a wall-clock time).
 */
using System;
using UnityEngine;

namespace aldetor.datatypes
{
	[Serializable]
	public class CFTimeSpan
	{
		[SerializeField]
		private int days;

		[SerializeField]
		private int hours;

		[SerializeField]
		private int minutes;

		[SerializeField]
		private int seconds;

		public TimeSpan Timespan
		{
			get { return new TimeSpan(days, hours, minutes, seconds); }
		}
	}
}
