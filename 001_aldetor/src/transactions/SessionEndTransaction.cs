/*
 * Records the end of a session: the credit balance, the end time and the session's play time. The
 * constructor takes the time, play time and balance, but both formats store them in the order
 * balance, time, play time. ToJson converts the time to an int unix time and the play time to
 * whole seconds. Apply writes the balance with its time to the inventory and adds the play time in
 * whole seconds to the session statistics.
 */
using System;

using aldetor.util;
using aldetor.transactions.db;

using UnityEngine;

namespace aldetor.transactions
{
	public class SessionEndTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			public int time							= 0;
			public double crb						= 0.0;
			/// <summary>
			/// Play time in whole seconds; fromJson rebuilds it with TimeSpan.FromSeconds.
			/// </summary>
			public int pt							= 0;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}
		
		//-----------------------------------------------------------------------
		private double creditsBalance		= 0.0;
		private DateTime time;
		private TimeSpan playTime			= new TimeSpan();

		//-----------------------------------------------------------------------
		public SessionEndTransaction() {}

		//-----------------------------------------------------------------------
		public SessionEndTransaction(
			DateTime _time,
			TimeSpan _playTime,
			double _creditsBalance
		) {
			// The assignment order differs from the parameter order; the stored order is the one
			// used in Serialize.
			creditsBalance = _creditsBalance;
			time = _time;
			playTime = _playTime;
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
			
			// Balance, time and play time must be read back in this same order by Deserialize.
			_stream.Write(creditsBalance);
			_stream.Write(time);
			_stream.Write(playTime);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			creditsBalance = _stream.ReadDouble();
			time = _stream.ReadDateTime();
			playTime = _stream.ReadTimeSpan();
		}
		
		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			j.crb = creditsBalance;
			j.time = aldetor.util.TimeUtil.ToUnixtime(time);
			// The cast truncates: 125.9 s becomes 125, so the JSON form loses the fraction.
			j.pt = (int)playTime.TotalSeconds;
			
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			
			base.fromJson(j);

			creditsBalance = j.crb;
			time = aldetor.util.TimeUtil.FromUnixtime(j.time);
			playTime = TimeSpan.FromSeconds(j.pt);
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
			TransactionDB db = _db as TransactionDB;
						
			// Sets the balance outright, so replaying gives the same balance.
			db.Inventory.currencies.SetCredits(creditsBalance, time);
			// The same truncation as in ToJson applies, so fractions of a second are not added.
			db.Statistics.sessions.AddPlayTime((int)playTime.TotalSeconds);
		}
	}
}
