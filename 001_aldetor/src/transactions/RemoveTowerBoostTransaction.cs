/*
 * Removes one boost type from one tower. The constructor sets the tower id and the boost type.
 * Serialize and Deserialize carry both after the base fields, with the type as an int, and ToJson
 * and fromJson map them to ti and type through JsonUtility. Apply calls RemoveBoost on the tower's
 * Boosts. The transaction has no preconditions and never merges.
 */
using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class RemoveTowerBoostTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			public string ti								= null;
			/// <summary>
			/// JsonUtility writes this enum as its integer value, so the JSON holds a number, not a
			/// name.
			/// </summary>
			public TowersTowerBoosts.TowerBoostType type;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId								= null;
		private TowersTowerBoosts.TowerBoostType type;

		//-----------------------------------------------------------------------
		public RemoveTowerBoostTransaction() {}
		
		//-----------------------------------------------------------------------
		public RemoveTowerBoostTransaction(
			string _towerId,
			TowersTowerBoosts.TowerBoostType _type
		) {
			towerId = _towerId;
			type = _type;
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
			// The enum travels as an int and is cast back in Deserialize; changing
			// TowerBoostType's values would change what stored data means.
			_stream.Write((int)type);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			towerId = _stream.ReadString();
			type = (TowersTowerBoosts.TowerBoostType)_stream.ReadInt();
		}
		
		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			j.ti = towerId;
			j.type = type;
			
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			base.fromJson(j);

			towerId = j.ti;
			type = j.type;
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
			// A database of any other type gives null here, and the next line throws.
			TransactionDB db = _db as TransactionDB;

			// The tower lookup is not checked for null, so towerId must name an existing tower.
			db.Towers.GetTower(towerId).Boosts.RemoveBoost(type);
		}
	}
}
