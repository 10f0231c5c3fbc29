/*
 * Holds one floor level's serialized numbers: upgrade cost, production rate, production time and
 * ship count. They are read through properties and change only through Set, which overwrites all
 * four at once.
 */
using System;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class FloorBalancingEntry
	{
		#region Editor Variables

		[SerializeField]
		private double cost;

		[SerializeField]
		private double productionRate;

		[SerializeField]
		private double productionTime;

		[SerializeField]
		private int shipCount;

		#endregion
		#region Properties

		public double Cost { get { return cost; } }
		public double ProductionRate { get { return productionRate; } }
		public double ProductionTime { get { return productionTime; } }
		public int ShipCount { get { return shipCount; } }

		#endregion

		#region API for Designer Toolkit

		public void Set(double _cost, double _productionRate, double _productionTime, int _shipCount)
		{
			cost = _cost;
			productionRate = _productionRate;
			productionTime = _productionTime;
			shipCount = _shipCount;
		}
		#endregion
	}
}
