/*
 * Records a boost of a given type started on a tower at a set time for a set duration. The
 * constructor takes all the data, Serialize/Deserialize write and read it in one fixed order after
 * the base fields, and ToJson/fromJson hold the times as whole numbers. Apply adds the boost to
 * the tower and counts a rewarded ad.
 */
using System;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class AddTowerBoostTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        private string towerId;
        private TowersTowerBoosts.TowerBoostType type;
        private DateTime startTime;
        private TimeSpan duration;

        public AddTowerBoostTransaction()
        {
        }

        public AddTowerBoostTransaction(string _towerId, TowersTowerBoosts.TowerBoostType _type, DateTime _start, TimeSpan _duration)
        {
            this.towerId = _towerId;

            this.type = _type;
            this.startTime =_start;
            this.duration = _duration;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            _stream.Write(this.towerId);

            // The enum is stored as its int value, and Deserialize casts it back.
            _stream.Write((int)this.type);
            _stream.Write(this.startTime);
            _stream.Write(this.duration);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();

            this.type = (TowersTowerBoosts.TowerBoostType)_stream.ReadInt();
            this.startTime = _stream.ReadDateTime();
            this.duration = _stream.ReadTimeSpan();
        }

        public class json : TransactionV1Json
        {
            public string ti;
            public TowersTowerBoosts.TowerBoostType type;
            public int st;
            public int du;

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.ti = this.towerId;
            _json.type = this.type;
            _json.st = this.startTime.ToUnixtime();
            // Math.Floor drops fractions of a second, so 90.7 s is stored as 90 and fromJson
            // rebuilds exactly 90 s. The binary stream keeps the full TimeSpan.
            _json.du = (int)Math.Floor(this.duration.TotalSeconds);
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.ti;
            this.type = _transactionJson.type;
            this.startTime = TimeUtil.FromUnixtime(_transactionJson.st);
            this.duration = TimeSpan.FromSeconds(_transactionJson.du);
        }

        /// <summary>
        /// Never reports itself mergeable, so Merge does nothing.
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
        /// Adds the boost to the tower found by towerId, then raises the rewarded-ads statistic by
        /// one every time it runs, with no flag checked and _reapply unused.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            _database.Towers.GetTower(this.towerId).Boosts.AddBoost(this.type, this.startTime, this.duration);
        
            _database.Statistics.ads.IncRewardedAds();
        }
    }
}
