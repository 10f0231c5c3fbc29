/*
 * Evaluates one configurable test against the player's state. An InABGroup test compares the
 * stored A/B group with the saved one and uses the boolean comparator. Every other type reads a
 * number through getNumber and compares it with the threshold value. That number comes from
 * credits, the session count, or a maximum or sum over all towers. Serialize and Deserialize write
 * and read the six fields in one fixed order, without a version number of their own.
 */
using System;
using System.Collections.Generic;
using aldetor.game;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.conditions {

	[Serializable]
	public class Condition {

		// the floor layouts of the upgrade screen hold at most four ships
		private const int MaxShipsPerFloor = 4;

		[SerializeField]
		private ConditionType type;

		[SerializeField]
		private NumericComparator numericComparator;

		[SerializeField]
		private double value;

		[SerializeField]
		private BooleanComparator booleanComparator;

		/// <summary>Only for FloorLevel.</summary>
		[SerializeField]
		private int floorId;

		/// <summary>Only for InABGroup.</summary>
		[SerializeField]
		private string group = string.Empty;

		/// <summary>
		/// InABGroup returns before getNumber is called, so the numeric comparator and value are
		/// ignored for it. Any comparator not listed falls to the default, a strict greater-than.
		/// For example, with value 5 and current 5, greaterOrEqual gives true but the default gives
		/// false.
		/// </summary>
		public bool Evaluate() {
			if (type == ConditionType.InABGroup) {
				bool inGroup = TransactionDBManager.Instance.Statistics.meta.ABGroup == group;
				return booleanComparator == BooleanComparator.isTrue ? inGroup : !inGroup;
			}

			double current = getNumber();
			switch (numericComparator) {
			case NumericComparator.less:
				return current < value;
			case NumericComparator.lessOrEqual:
				return current <= value;
			case NumericComparator.equals:
				return current == value;
			case NumericComparator.greaterOrEqual:
				return current >= value;
			default:
				return current > value;
			}
		}

		private double getNumber() {
			TransactionDBManager db = TransactionDBManager.Instance;
			if (type == ConditionType.Credits) {
				return CurrencyManager.Instance.Credits;
			}
			if (type == ConditionType.SessionCount) {
				return db.Statistics.sessions.Count;
			}

			// HighestFloor and FloorLevel take the maximum over all towers, while ShipsBought and
			// CrewCount add up across towers. A type with no branch here stays 0. For example,
			// with ShipsBought, tower A has floors 1 to 3 with ships 0 and 1 bought on each, which
			// is 6, and tower B has one bought ship, so the result is 7.
			double result = 0;
			List<string> towerIds = db.Towers.GetTowerIds();
			for (int i = 0; i < towerIds.Count; i++) {
				TowersTower tower = db.Towers.GetTower(towerIds[i]);
				int highestFloorId = tower.GetHighestFloorId();
				if (type == ConditionType.HighestFloor) {
					result = Math.Max(result, tower.HighestFloor);
				} else if (type == ConditionType.FloorLevel) {
					// floors above the highest known one are not created by asking
					if (floorId <= highestFloorId) {
						result = Math.Max(result, tower.GetFloor(floorId).Level);
					}
				} else if (type == ConditionType.ShipsBought) {
					// Floor ids run from 1 up to the highest one, and ship indices run from 0 to 3
					// on each floor.
					for (int floor = 1; floor <= highestFloorId; floor++) {
						TowersTowerFloor floorData = tower.GetFloor(floor);
						for (int ship = 0; ship < MaxShipsPerFloor; ship++) {
							if (floorData.HasBoughtShip(ship)) {
								result += 1;
							}
						}
					}
				} else if (type == ConditionType.CrewCount) {
					result += tower.Crew.Count;
				}
			}
			return result;
		}

		/// <summary>
		/// The write order must match Deserialize exactly. The version number comes from the
		/// enclosing ConditionList.
		/// </summary>
		public void Serialize(DataStream _stream) {
			_stream.Write((int) type);
			_stream.Write((int) numericComparator);
			_stream.Write(value);
			_stream.Write((int) booleanComparator);
			_stream.Write(floorId);
			_stream.Write(group);
		}

		public void Deserialize(DataStream _stream) {
			type = (ConditionType) _stream.ReadInt();
			numericComparator = (NumericComparator) _stream.ReadInt();
			value = _stream.ReadDouble();
			booleanComparator = (BooleanComparator) _stream.ReadInt();
			floorId = _stream.ReadInt();
			group = _stream.ReadString();
		}
	}
}
