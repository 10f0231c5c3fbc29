/*
 * Level and purchase cost for unlocking one ship, fixed by the constructor;
 * FloorBalancing.AddShipUnlock creates these and the getters read them by index.
 */
using System;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class ShipUnlockEntry
	{
		#region Editor Variables

		[SerializeField]
		private int level;

		[SerializeField]
		private double cost;

		#endregion
		#region Constructor

		public ShipUnlockEntry(int _level, double _cost)
		{
			level = _level;
			cost = _cost;
		}

		#endregion
		#region Properties

		public int Level { get { return level; } }
		public double Cost { get { return cost; } }

		#endregion
	}
}
