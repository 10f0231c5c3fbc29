/*
 * Records a floor's research level being set, along with the credit cost and the resulting credit
 * balance. The constructor fixes the tower, floor and level, and SetCost adds the cost, balance
 * and time later; until SetCost is called they stay 0, 0 and the default DateTime.
 * Serialize/Deserialize and ToJson/fromJson carry all six values in the same order. Apply writes
 * the balance to the inventory and the level to the floor, so replaying it sets the same values
 * rather than spending credits again.
 */
using System;

using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class ResearchFloorTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			public string ti = null;
			public int fi = 0;
			public int lv = 0;
			/// <summary>
			/// cr holds the cost and crb the balance after it; time is an int unix time.
			/// </summary>
			public double cr = 0.0;
			public double crb = 0.0;
			public int time = 0;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId		= null;
		private int floorId			= 0;
		private int level			= 0;
		/// <summary>
		/// Carried in both formats for the record; Apply does not read it.
		/// </summary>
		private double creditCost	= 0.0;
		/// <summary>
		/// Absolute balance after the cost, not a delta to subtract.
		/// </summary>
		private double creditBalance= 0.0;
		private DateTime timestamp;

		//-----------------------------------------------------------------------
		public ResearchFloorTransaction() {}
		
		//-----------------------------------------------------------------------
		public ResearchFloorTransaction(
			string _towerId,
			int _floorId,
			int _level
		) {
			towerId = _towerId;
			floorId = _floorId;
			level = _level;
		}
		
		//-----------------------------------------------------------------------
		public override int DBIncrement
		{
			get { return 1; }
		}
		
		//-----------------------------------------------------------------------
		public void SetCost(
			double _creditCost,
			double _creditBalance,
			DateTime _timestamp
		) {
			// Expected after construction; without it Apply would set the balance to 0.
			creditCost = _creditCost;
			creditBalance = _creditBalance;
			timestamp = _timestamp;
		}

		//-----------------------------------------------------------------------
		public override void Serialize(DataStream _stream)
		{
			base.Serialize(_stream);
			
			_stream.Write(towerId);
			_stream.Write(floorId);
			_stream.Write(level);
			// The order creditCost, creditBalance, timestamp must match the reads in Deserialize.
			_stream.Write(creditCost);
			_stream.Write(creditBalance);
			_stream.Write(timestamp);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			towerId = _stream.ReadString();
			floorId = _stream.ReadInt();
			level = _stream.ReadInt();
			creditCost = _stream.ReadDouble();
			creditBalance = _stream.ReadDouble();
			timestamp = _stream.ReadDateTime();
		}
		
		//-----------------------------------------------------------------------
        public override string ToJson()
        {
        	json j = new json(this);
        	
        	j.ti = towerId;
        	j.fi = floorId;
        	j.lv = level;
        	j.cr = creditCost;
        	j.crb = creditBalance;
			// Only the int unix time is kept, so a finer part of the timestamp is lost in a JSON
			// round trip.
			j.time = TimeUtil.ToUnixtime(timestamp);
				
            return JsonUtility.ToJson(j);
        }
        
        //-----------------------------------------------------------------------
        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            base.fromJson(j);
            
        	towerId = j.ti;
        	floorId = j.fi;
        	level = j.lv;
        	creditCost = j.cr;
        	creditBalance = j.crb;
			timestamp = TimeUtil.FromUnixtime(j.time);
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
			return true;
        }
		
		//-----------------------------------------------------------------------
        public override void Apply(
			TransactionDBBase _db,
			bool _reapply
		) {
			// A database of any other type makes db null, and the next line throws.
			TransactionDB db = _db as TransactionDB;
			
			// Sets the balance and its time outright; the cost is not subtracted here.
			db.Inventory.currencies.SetCredits(creditBalance, timestamp);
			// Neither the tower nor the floor lookup is checked for null, so both must exist.
			db.Towers.GetTower(towerId).GetFloor(floorId).SetResearchLevel(level);
		}
		
		//-----------------------------------------------------------------------
		public override void Draw()
		{
			// DO NOTHING //
		}
	}
}
