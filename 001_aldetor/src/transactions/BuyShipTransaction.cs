/*
 * Records buying a ship on one floor of a tower along with its cost and the credit balance that
 * follows. The constructor sets the location, and SetCost must then supply the cost, balance and
 * timestamp. Both serialized forms carry all six fields after the base data. Apply marks the ship
 * as bought and sets the credits to the stored balance.
 */
using System;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class BuyShipTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        private string towerId;
        private int floorId;
        private int shipId;
        /// <summary>
        /// Recorded in both serialized forms but not used by Apply.
        /// </summary>
        private double cost;

        private double creditsBalance;
        private DateTime time;

        public BuyShipTransaction()
        {
        }

        /// <summary>
        /// Only the location is set here. cost, creditsBalance and time stay 0 and
        /// DateTime.MinValue until SetCost is called.
        /// </summary>
        public BuyShipTransaction(string _towerId, int _floorId, int _shipId)
        {
            this.towerId = _towerId;
            this.floorId = _floorId;
            this.shipId = _shipId;
        }

        /// <summary>
        /// Call this before Serialize, ToJson or Apply. Apply takes creditsBalance as the new total
        /// and does not subtract cost from it.
        /// </summary>
        public void SetCost(double _cost, double _creditsBalance, DateTime _time)
        {
            this.cost = _cost;
            this.creditsBalance = _creditsBalance;
            this.time = _time;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            _stream.Write(this.towerId);
            _stream.Write(this.floorId);
            _stream.Write(this.shipId);
            // Order must match Deserialize field for field, since the stream carries no names.
            _stream.Write(this.cost);
            
            _stream.Write(this.creditsBalance);
            _stream.Write(this.time);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();
            this.floorId = _stream.ReadInt();
            this.shipId = _stream.ReadInt();
            this.cost = _stream.ReadDouble();
            
            this.creditsBalance = _stream.ReadDouble();
            this.time = _stream.ReadDateTime();
        }

        public class json : TransactionV1Json
        {
            public string tid;
            public int fid;
            public int sid;
            public double co;
            
            public double crb;
            public int time;

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.tid = this.towerId;
            _json.fid = this.floorId;
            _json.sid = this.shipId;
            _json.co = this.cost;
            _json.crb = this.creditsBalance;
            // Stored as the ToUnixtime value and turned back with TimeUtil.FromUnixtime in
            // fromJson.
            _json.time = this.time.ToUnixtime();
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.tid;
            this.floorId = _transactionJson.fid;
            this.shipId = _transactionJson.sid;
            this.cost = _transactionJson.co;
            this.creditsBalance = _transactionJson.crb;
            this.time = TimeUtil.FromUnixtime(_transactionJson.time);
        }

        /// <summary>
        /// Never merges, so Merge does nothing.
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
        /// Marks the ship bought on the given floor, then sets credits to creditsBalance at time.
        /// With SetCost(500, 1500, t), credits become 1500 and the 500 is not applied here.
        /// _reapply is ignored.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            TowersTower _tower = _database.Towers.GetTower(this.towerId);
            _tower.GetFloor(this.floorId).MarkShipBought(this.shipId);

            _database.Inventory.currencies.SetCredits(this.creditsBalance, this.time);
        }

        public override void Draw()
        {
        }
    }
}
