/*
 * Pairs a floor level with the feature unlocked there; FloorUnlockList expects these entries in
 * ascending level order.
 */
using System;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class FloorUnlockEntry
	{
		#region Editor Variables

		[SerializeField]
		private int level;

		[SerializeField]
		private FloorUnlockType type;

		#endregion
		#region Properties

		public int Level { get { return level; } }
		public FloorUnlockType Type { get { return type; } }

		#endregion

		#region API for Designer Toolkit

		public void Set(int _level, FloorUnlockType _type)
		{
			level = _level;
			type = _type;
		}

		#endregion
	}
}
