/*
 * Shortens the remaining time of one boost type on one tower. The constructor sets the tower id,
 * boost type and duration. Serialize and Deserialize carry them over a DataStream in that order,
 * and ToJson and fromJson map them to ti, type and du through JsonUtility. Apply reduces the boost
 * only when the tower has one of that type; unlike ExtendTowerBoostTransaction, it touches no
 * statistics.
 */
using System;

using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class ReduceTowerBoostTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			public string ti								= null;
			/// <summary>
			/// JsonUtility writes the enum as its integer value, so stored JSON depends on the
			/// enum's member values.
			/// </summary>
			public TowersTowerBoosts.TowerBoostType type;
			public int du									= 0;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId								= null;
		private TowersTowerBoosts.TowerBoostType type;
		private TimeSpan duration							= new TimeSpan();

		//-----------------------------------------------------------------------
		public ReduceTowerBoostTransaction() {}
		
		//-----------------------------------------------------------------------
		public ReduceTowerBoostTransaction(
			string _towerId,
			TowersTowerBoosts.TowerBoostType _type,
			TimeSpan _duration
		) {
			towerId = _towerId;
			type = _type;
			duration = _duration;
		}

		//-----------------------------------------------------------------------
		public override int DBIncrement
		{
			get { return 1; }
		}
		
		//-----------------------------------------------------------------------
		public override void Serialize(DataStream _stream)
		{
			base.Serialize(_stream);
			
			_stream.Write(towerId);
			// Stored as an int and cast back in Deserialize; reordering TowerBoostType would
			// change what earlier stored data means.
			_stream.Write((int)type);
			_stream.Write(duration);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			towerId = _stream.ReadString();
			type = (TowersTowerBoosts.TowerBoostType)_stream.ReadInt();
			duration = _stream.ReadTimeSpan();
		}
		
		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			j.ti = towerId;
			j.type = type;
			// The JSON keeps whole seconds only: 45.9 s becomes 45, and fromJson rebuilds a 45 s
			// span, while the stream keeps the exact TimeSpan.
			j.du = (int)Math.Floor(duration.TotalSeconds);
			
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			base.fromJson(j);

			towerId = j.ti;
			type = j.type;
			duration = TimeSpan.FromSeconds(j.du);
		}

		//-----------------------------------------------------------------------
		public override bool CanBeMerged(TransactionV1 _other)
		{
			return false;
		}

		//-----------------------------------------------------------------------
		public override void Merge(TransactionV1 _other) {}

		//-----------------------------------------------------------------------
		public override bool CheckPreConditions(TransactionDBBase _db)
		{
			return true;
		}
		
		//-----------------------------------------------------------------------
		public override void Apply(
			TransactionDBBase _db,
			bool _reapply
		) {
			TransactionDB db = _db as TransactionDB;

			// GetTower is not checked for null, while GetBoost may return null.
			TowersTowerBoosts.TowerBoostEntry boost = db.Towers.GetTower(towerId).Boosts.GetBoost(type);
			// With no boost of this type the call is skipped and Apply does nothing.
			if(boost != null) boost.Reduce(duration);
		}
	}
}
