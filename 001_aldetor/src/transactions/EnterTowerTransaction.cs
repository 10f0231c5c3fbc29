/*
 * Records entering a tower: the credit balance at that moment and its timestamp, plus offline data
 * (credits, offline time and an ad flag). The constructor sets the tower and balance, and
 * SetOfflineData fills in the offline fields. Serialize/Deserialize and ToJson/fromJson carry all
 * six fields after the base data. Apply sets the credits and clears the tower's pending idle
 * reward, and reads none of the offline fields.
 */
using System;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class EnterTowerTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        private string towerId;
        private double creditsBalance;
        private DateTime timestamp;
        /// <summary>
        /// Filled only by SetOfflineData or by deserialization. They stay 0, TimeSpan.Zero and
        /// false until then.
        /// </summary>
        private double credits;
        private TimeSpan offlineTime;
        private bool adWatched;

        public EnterTowerTransaction()
        {
        }

        public EnterTowerTransaction(string _towerId, double _creditsBalance, DateTime _timestamp)
        {
            this.towerId = _towerId;
            this.creditsBalance = _creditsBalance;
            this.timestamp = _timestamp;
        }

        /// <summary>
        /// Call this before Serialize or ToJson when offline data should be recorded, because the
        /// constructor leaves these fields at their defaults.
        /// </summary>
        public void SetOfflineData(double _credits, TimeSpan _offlineTime, bool _adWatched)
        {
            this.credits = _credits;
            this.offlineTime = _offlineTime;
            this.adWatched = _adWatched;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            // The order is fixed and matches Deserialize. A field added to one method must go at
            // the same position in the other.
            _stream.Write(this.towerId);
            _stream.Write(this.creditsBalance);
            _stream.Write(this.timestamp);
            _stream.Write(this.credits);
            _stream.Write(this.offlineTime);
            _stream.Write(this.adWatched);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();
            this.creditsBalance = _stream.ReadDouble();
            this.timestamp = _stream.ReadDateTime();
            this.credits = _stream.ReadDouble();
            this.offlineTime = _stream.ReadTimeSpan();
            this.adWatched = _stream.ReadBool();
        }

        public class json : TransactionV1Json
        {
            public string ti;
            public double crb;
            public int time;
            public double cr;
            public bool ad;
            /// <summary>
            /// Offline time travels as a tick count wrapped in jsonlong, not as seconds.
            /// </summary>
            public jsonlong ot = new jsonlong();

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.ti = this.towerId;
            _json.crb = this.creditsBalance;
            // Stored as the ToUnixtime value and restored through TimeUtil.FromUnixtime.
            _json.time = this.timestamp.ToUnixtime();
            _json.cr = this.credits;
            // Keeps the full tick count, so fromJson's TimeSpan.FromTicks gives back the exact
            // TimeSpan. For example, 90 s is 900000000 ticks.
            _json.ot = jsonlong.From(this.offlineTime.Ticks);
            _json.ad = this.adWatched;
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.ti;
            this.creditsBalance = _transactionJson.crb;
            this.timestamp = TimeUtil.FromUnixtime(_transactionJson.time);
            this.credits = _transactionJson.cr;
            this.offlineTime = TimeSpan.FromTicks(_transactionJson.ot.LongValue);
            this.adWatched = _transactionJson.ad;
        }

        /// <summary>
        /// Always false, so Merge is a no-op.
        /// </summary>
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        public override void Merge(TransactionV1 _other)
        {
        }

        public override bool CheckPreConditions(TransactionDBBase _db)
        {
            return true;
        }

        /// <summary>
        /// Overwrites the credits with the recorded balance and timestamp, then clears the pending
        /// idle reward in the tower's suspend state. _reapply is not consulted.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            _database.Inventory.currencies.SetCredits(this.creditsBalance, this.timestamp);

            TowersTowerSuspendState _suspendState = _database.Towers.GetTower(towerId).SuspendState;
            _suspendState.ClearPendingIdleReward();
        }

        public override void Draw()
        {
        }
    }
}
