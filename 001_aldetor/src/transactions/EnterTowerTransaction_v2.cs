/*
 * Records a tower entry so it can be stored, sent and replayed against the transaction database.
 * The constructor sets the tower, the credit balance and its time, and SetOfflineData later adds
 * the offline credits, the offline duration and the ad flag. Serialize and Deserialize move the
 * same six fields over a DataStream in one fixed order, while ToJson and fromJson map them onto
 * the short-named fields of the nested json class through JsonUtility. Apply sets the balance,
 * clears the tower's pending idle reward and raises the rewarded-ad count when adWatched is true.
 */
using System;

using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class EnterTowerTransaction_v2 : TransactionV1
	{
		/// <summary>
		/// JsonUtility payload whose base constructor receives the owning transaction; time holds
		/// whole unix time and ot holds the offline duration as a tick count.
		/// </summary>
		public class json : TransactionV1Json
		{
			public string ti		= null;
			public double crb		= 0.0;
			public int time			= 0;
			public double cr		= 0.0;
			public bool ad			= false;
			public jsonlong ot		= new jsonlong();
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId				= null;
		/// <summary>
		/// An absolute balance, not a change: Apply writes it as is, so applying the transaction
		/// twice leaves the same balance.
		/// </summary>
		private double creditsBalance		= 0.0;
		private DateTime timestamp;
		private double credits				= 0.0;
		/// <summary>
		/// These three keep zero, an empty span and false until SetOfflineData is called.
		/// </summary>
		private TimeSpan offlineTime		= new TimeSpan();
		private bool adWatched				= false;

		//-----------------------------------------------------------------------
		public EnterTowerTransaction_v2() {}
		
		//-----------------------------------------------------------------------
		public EnterTowerTransaction_v2(
			string _towerId,
			double _creditsBalance,
			DateTime _timestamp
		) {
			towerId = _towerId;
			creditsBalance = _creditsBalance;
			timestamp = _timestamp;
		}
		
		//-----------------------------------------------------------------------
		public override int DBIncrement
		{
			get { return 1; }
		}
		
		//-----------------------------------------------------------------------
		public void SetOfflineData(
			double _credits,
			TimeSpan _offlineTime,
			bool _adWatched
		) {
			credits = _credits;
			offlineTime = _offlineTime;
			adWatched = _adWatched;
		}

		//-----------------------------------------------------------------------
		public override void Serialize(DataStream _stream)
		{
			// Base fields go first, then these six; Deserialize reads them back in exactly this
			// order, so any change here must be mirrored there.
			base.Serialize(_stream);
			
			_stream.Write(towerId);
			_stream.Write(creditsBalance);
			_stream.Write(timestamp);
			_stream.Write(credits);
			_stream.Write(offlineTime);
			_stream.Write(adWatched);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			towerId = _stream.ReadString();
			creditsBalance = _stream.ReadDouble();
			timestamp = _stream.ReadDateTime();
			credits = _stream.ReadDouble();
			offlineTime = _stream.ReadTimeSpan();
			adWatched = _stream.ReadBool();
		}
		
		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			j.ti = towerId;
			j.crb = creditsBalance;
			// The JSON keeps only an int unix time, so a timestamp with a finer part does not come
			// back unchanged from a ToJson/fromJson round trip.
			j.time = TimeUtil.ToUnixtime(timestamp);
			j.cr = credits;
			// Ticks are 100 ns units, so the span stays exact; fromJson rebuilds it with
			// TimeSpan.FromTicks.
			j.ot = jsonlong.From(offlineTime.Ticks);
			j.ad = adWatched;
						
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			// The base receives the parsed object rather than the string, so it can restore the
			// shared fields.
			base.fromJson(j);

			towerId = j.ti;
			creditsBalance = j.crb;
			timestamp = TimeUtil.FromUnixtime(j.time);
			credits = j.cr;
			offlineTime = TimeSpan.FromTicks(j.ot.LongValue);
			adWatched = j.ad;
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
			// With the as cast, a database of any other type gives null and the next line throws a
			// NullReferenceException.
			TransactionDB db = _db as TransactionDB;
			
			db.Inventory.currencies.SetCredits(creditsBalance, timestamp);
			db.Towers.GetTower(towerId).SuspendState.ClearPendingIdleReward();
			// Only a watched ad raises the rewarded-ad statistic; credits and offlineTime travel
			// in both formats but are not read here.
			if(adWatched) db.Statistics.ads.IncRewardedAds();
		}

		//-----------------------------------------------------------------------
		public override void Draw()
		{
			// DO NOTHING //
		}
	}
}
