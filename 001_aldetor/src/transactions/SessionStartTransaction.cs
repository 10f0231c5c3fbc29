/*
 * Records the start of a session with its start time. The constructor takes the time, Serialize
 * and Deserialize carry it after the base fields, and the JSON form stores it as an int unix time.
 * Apply raises the session count by one and stores the start time in the session statistics. The
 * transaction never merges and always passes its precondition check.
 */
using System;

using aldetor.util;
using aldetor.transactions.db;

using UnityEngine;

namespace aldetor.transactions
{
	public class SessionStartTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			/// <summary>
			/// Whole unix time, so any finer part of the start time is dropped in the JSON form.
			/// </summary>
			public int time							= 0;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}
		
		//-----------------------------------------------------------------------
		private DateTime time;

		//-----------------------------------------------------------------------
		public SessionStartTransaction() {}

		//-----------------------------------------------------------------------
		public SessionStartTransaction(DateTime _time)
		{
			time = _time;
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
			
			// The only field here; it is written after the base fields and read back in
			// Deserialize at the same position.
			_stream.Write(time);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			time = _stream.ReadDateTime();
		}
		
		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			j.time = aldetor.util.TimeUtil.ToUnixtime(time);
			
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			
			// The base receives the parsed object so it can restore the shared fields.
			base.fromJson(j);

			time = aldetor.util.TimeUtil.FromUnixtime(j.time);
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
			// A database of any other type makes db null, and the first call throws.
			TransactionDB db = _db as TransactionDB;

			// Counted on every Apply, with no check of _reapply.
			db.Statistics.sessions.IncCount();
			db.Statistics.sessions.SetSessionStart(time);
		}
	}
}
