/*
 * Resigns the crew member in one slot of one ship on a tower floor. The constructor takes the
 * tower, floor, ship and slot. Serialize and Deserialize carry those four values in that order
 * after the base fields, and ToJson and fromJson map them to tid, fid, sid and sl through
 * JsonUtility. Apply finds the floor and calls ResignCrewMember with the ship and slot. It has no
 * preconditions and never merges.
 */
using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class ResignCrewMemberTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			/// <summary>
			/// These keys differ from the ti and fi used by the other tower transactions, so the
			/// two sets of names are not interchangeable.
			/// </summary>
			public string tid							= null;
			public int fid								= 0;
			public int sid								= 0;
			public int sl								= 0;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId				= null;
		private int floorId					= 0;
		private int shipId					= 0;
		/// <summary>
		/// Passed to ResignCrewMember together with shipId; no range check is made here.
		/// </summary>
		private int slot					= 0;

		//-----------------------------------------------------------------------
		public ResignCrewMemberTransaction() {}
		
		//-----------------------------------------------------------------------
		public ResignCrewMemberTransaction(
			string _towerId,
			int _floorId,
			int _shipId,
			int _slot
		) {
			towerId = _towerId;
			floorId = _floorId;
			shipId = _shipId;
			slot = _slot;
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
			_stream.Write(floorId);
			_stream.Write(shipId);
			// The four values are written in the order tower, floor, ship, slot, which Deserialize
			// must follow.
			_stream.Write(slot);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			towerId = _stream.ReadString();
			floorId = _stream.ReadInt();
			shipId = _stream.ReadInt();
			slot = _stream.ReadInt();
		}
		
		//-----------------------------------------------------------------------
        public override string ToJson()
        {
        	json j = new json(this);
        	
			j.tid = towerId;
			j.fid = floorId;
			j.sid = shipId;
			j.sl = slot;
			
            return JsonUtility.ToJson(j);
        }
        
        //-----------------------------------------------------------------------
        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            // Base fields are restored from the same parsed object before these four are copied.
            base.fromJson(j);
            
			towerId = j.tid;
			floorId = j.fid;
			shipId = j.sid;
			slot = j.sl;
        }

        //-----------------------------------------------------------------------
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        //-----------------------------------------------------------------------
        public override void Merge(TransactionV1 _other)
        {
		}
		
		//-----------------------------------------------------------------------
        public override bool CheckPreConditions(TransactionDBBase _db)
        {
			// Always true, so nothing checks that the slot is occupied before Apply.
			return true;
        }
		
		//-----------------------------------------------------------------------
        public override void Apply(
			TransactionDBBase _db,
			bool _reapply
		) {
			// A database of any other type gives null, and the next line throws.
			TransactionDB db = _db as TransactionDB;
			
			// The tower and floor lookups are not checked for null, so both ids must exist.
			db.Towers.GetTower(towerId).GetFloor(floorId).ResignCrewMember(shipId, slot);
		}
		
		//-----------------------------------------------------------------------
		public override void Draw()
		{
			// DO NOTHING //
		}
	}
}
