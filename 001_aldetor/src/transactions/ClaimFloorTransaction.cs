/*
 * Records claiming one floor of a tower. Only the tower id and floor id are stored, in both the
 * binary and the JSON form, after the base data. Apply marks the floor as claimed and sets its
 * level to 1.
 */
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class ClaimFloorTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        private string towerId;
        /// <summary>
        /// Passed to GetFloor in Apply. This class does not check its range.
        /// </summary>
        private int floorId;

        public ClaimFloorTransaction()
        {
        }

        public ClaimFloorTransaction(string _towerId, int _floorId)
        {
            this.towerId = _towerId;
            this.floorId = _floorId;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            // Written in the same order that Deserialize reads back.
            _stream.Write(this.towerId);
            _stream.Write(this.floorId);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();
            this.floorId = _stream.ReadInt();
        }

        /// <summary>
        /// JSON shape where ti is the tower id and fi the floor id.
        /// </summary>
        public class json : TransactionV1Json
        {
            public string ti;
            public int fi;

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.ti = this.towerId;
            _json.fi = this.floorId;
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.ti;
            this.floorId = _transactionJson.fi;
        }

        /// <summary>
        /// Always false, so Merge has no work.
        /// </summary>
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        public override void Merge(TransactionV1 _other)
        {
        }

        /// <summary>
        /// No preconditions: Apply runs whether or not the floor is already claimed.
        /// </summary>
        public override bool CheckPreConditions(TransactionDBBase _db)
        {
            return true;
        }

        /// <summary>
        /// Sets the claimed flag first and then the level, so after Apply the floor is at level 1
        /// whatever level it had before. _reapply is not read.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            TowersTower _tower = _database.Towers.GetTower(this.towerId);
            TowersTowerFloor _floor = _tower.GetFloor(this.floorId);
            _floor.SetClaimed();
            _floor.SetLevel(1);
        }

        public override void Draw()
        {
        }
    }
}
