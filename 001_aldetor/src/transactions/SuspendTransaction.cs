/*
 * Records the player's credit balance at a point in time and, when applied, writes that balance
 * and timestamp into the inventory's currencies. It round-trips through the binary DataStream and
 * through JSON, never merges with other transactions and has no preconditions.
 */
using System;
using UnityEngine;
using aldetor;
using aldetor.balancing;
using aldetor.util;
using aldetor.transactions.db;

namespace aldetor.transactions
{
    public class SuspendTransaction : TransactionV1
    {

        // --------------------------------------------------------------------------------------- Member variables ---
        private double creditsBalance;
        private DateTime timestamp;

        // ------------------------------------------------------------- Properties ---

        public SuspendTransaction() {}

        public SuspendTransaction(double _creditsBalance, DateTime _timestamp) {
            creditsBalance = _creditsBalance;
            timestamp = _timestamp;
        }

        public override int DBIncrement {
            get { return 1; }
        }

        /// <summary>
        /// The write order here must match Deserialize: base data, then balance, then timestamp.
        /// </summary>
        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);
            _stream.Write(creditsBalance);
            _stream.Write(timestamp);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);
            creditsBalance = _stream.ReadDouble();
            timestamp = _stream.ReadDateTime();
        }

        #region JSON

        /// <summary>
        /// Short JSON keys: crb holds the credit balance and time holds the timestamp as the int
        /// that TimeUtil.ToUnixtime returns.
        /// </summary>
        public class json : TransactionV1Json
        {
            public double crb;
            public int time;

            public json(TransactionV1 _transaction) : base(_transaction) { }
        }

        public override string ToJson()
        {
            json j = new json(this);
            j.crb = creditsBalance;
            j.time = TimeUtil.ToUnixtime(timestamp);
            return JsonUtility.ToJson(j);
        }

        /// <summary>
        /// The base fields are restored from the same parsed object before this class's own fields.
        /// </summary>
        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            base.fromJson(j);
            creditsBalance = j.crb;
            timestamp = TimeUtil.FromUnixtime(j.time);
        }
        #endregion

        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        public override void Merge(TransactionV1 _other)
        {
            // nothing to do here.
        }

        public override bool CheckPreConditions(TransactionDBBase _db)
        {
            return true;
        }

        /// <summary>
        /// _reapply is not consulted; each application passes the same stored balance and
        /// timestamp.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB db = _db as TransactionDB;

            db.Inventory.currencies.SetCredits(creditsBalance, timestamp);
        }

        public override void Draw()
        {
        }

    }
}
