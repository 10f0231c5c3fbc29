/*
 * Records the upgrade of one tower floor to a given level, together with the credits it cost and
 * the resulting balance. The constructor fixes the target, and SetCost must follow before the
 * transaction is stored or applied; otherwise cost and balance are 0 and the timestamp is
 * default(DateTime). Apply writes the balance and timestamp to the inventory and sets the floor's
 * level, and the transaction never merges and has no preconditions.
 */
using System;
using UnityEngine;
using aldetor;
using aldetor.balancing;
using aldetor.util;
using aldetor.transactions.db;

namespace aldetor.transactions
{
    public class UpgradeFloorTransaction : TransactionV1
    {

        // --------------------------------------------------------------------------------------- Member variables ---
        private string towerId;
        private int floorId;
        private int upgradeLevel;
        private double creditsCost;
        private DateTime timestamp;
        private double creditsBalance;

        // ------------------------------------------------------------- Properties ---

        public UpgradeFloorTransaction() {}

        /// <summary>
        /// Apply passes upgradeLevel to SetLevel unchanged.
        /// </summary>
        public UpgradeFloorTransaction(string _towerId, int _floorId, int _upgradeLevel) {
            towerId = _towerId;
            floorId = _floorId;
            upgradeLevel = _upgradeLevel;
        }

        public override int DBIncrement {
            get { return 1; }
        }

        /// <summary>
        /// _creditsBalance and _timestamp are what Apply writes to the inventory; _creditsCost is
        /// kept in the record and in both serialized forms.
        /// </summary>
        public void SetCost(double _creditsCost, double _creditsBalance,
                            DateTime _timestamp)
        {
            creditsCost = _creditsCost;
            creditsBalance = _creditsBalance;
            timestamp = _timestamp;
        }

        /// <summary>
        /// The write order must match Deserialize field by field: base data, tower id, floor,
        /// level, cost, balance, timestamp.
        /// </summary>
        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);
            _stream.Write(towerId);
            _stream.Write(floorId);
            _stream.Write(upgradeLevel);
            _stream.Write(creditsCost);
            _stream.Write(creditsBalance);
            _stream.Write(timestamp);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);
            towerId = _stream.ReadString();
            floorId = _stream.ReadInt();
            upgradeLevel = _stream.ReadInt();
            creditsCost = _stream.ReadDouble();
            creditsBalance = _stream.ReadDouble();
            timestamp = _stream.ReadDateTime();
        }

        #region JSON

        /// <summary>
        /// Short JSON keys: ti is the tower id, fi the floor id, lv the level, cr the cost, crb the
        /// balance, and time the int from TimeUtil.ToUnixtime.
        /// </summary>
        public class json : TransactionV1Json
        {
            public string ti;
            public int fi;
            public int lv;
            public double cr;
            public double crb;
            public int time;

            public json(TransactionV1 _transaction) : base(_transaction) { }
        }

        public override string ToJson()
        {
            json j = new json(this);
            j.ti = towerId;
            j.fi = floorId;
            j.lv = upgradeLevel;
            j.cr = creditsCost;
            j.crb = creditsBalance;
            j.time = TimeUtil.ToUnixtime(timestamp);
            return JsonUtility.ToJson(j);
        }

        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            base.fromJson(j);
            towerId = j.ti;
            floorId = j.fi;
            upgradeLevel = j.lv;
            creditsCost = j.cr;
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
        /// _reapply is not consulted; the same stored balance, timestamp and level are passed on
        /// each application.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB db = _db as TransactionDB;

            db.Inventory.currencies.SetCredits(creditsBalance, timestamp);

            // The tower and floor are looked up by the stored ids at apply time.
            TowersTowerFloor floor = db.Towers.GetTower(towerId).GetFloor(floorId);
            floor.SetLevel(upgradeLevel);
        }

        public override void Draw()
        {
        }

    }
}
