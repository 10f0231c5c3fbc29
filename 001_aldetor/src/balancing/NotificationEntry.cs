/*
 * Pairs a notification's day offset and clock time with its localized title and text.
 */
using System;
using aldetor.datatypes;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class NotificationEntry
	{
		#region Editor Variables

		[SerializeField()]
		private CFTimeSpan time;

		[SerializeField()]
		private NotificationTextBalancing text;

		#endregion

		#region Properties

		/// <summary>
		/// Returns the wait from now until the set clock time span.Days days ahead, moved one day
		/// on if already past; e.g. 08:00 with 0 days, read at 20:00, gives 12 hours.
		/// </summary>
		public TimeSpan Time 
		{
			get 
			{
				TimeSpan span = time.Timespan;

				DateTime now = DateTime.Now;

				DateTime next = now.AddDays(span.Days);
				next = new DateTime(next.Year, next.Month, next.Day, span.Hours, span.Minutes, span.Seconds);
				if (next < now)
				{
					next = next.AddDays(1);
				}

				return next.Subtract(now);
			}
		}

		public string Title { get { return text.Title; } }
		public string Text { get { return text.Text; } }

		#endregion
	}
}
