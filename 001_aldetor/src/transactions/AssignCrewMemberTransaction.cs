/*
 * Records putting an existing crew member of a tower into one slot of a ship on one floor. The
 * constructor takes the five coordinates, the binary and JSON forms carry them after the base
 * data, CheckPreConditions verifies that the crew member belongs to the tower, and Apply makes the
 * assignment on the floor.
 */
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class AssignCrewMemberTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        /// <summary>
        /// Together these locate the target: the tower by towerId, then floorId, shipId and slot
        /// within it, while crewMemberId names who is placed.
        /// </summary>
        private string towerId;
        private int floorId;
        private int shipId;
        private int slot;
        private string crewMemberId;

        public AssignCrewMemberTransaction()
        {
        }

        public AssignCrewMemberTransaction(string _towerId, int _floorId, int _shipId, int _slot, string _crewMemberId)
        {
            this.towerId = _towerId;
            this.floorId = _floorId;
            this.shipId = _shipId;

            this.slot = _slot;
            this.crewMemberId = _crewMemberId;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            // Written in this order and read back in the same order by Deserialize. Reordering one
            // side misreads the rest.
            _stream.Write(this.towerId);
            _stream.Write(this.floorId);
            _stream.Write(this.shipId);
            _stream.Write(this.slot);
            _stream.Write(this.crewMemberId);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();
            this.floorId = _stream.ReadInt();
            this.shipId = _stream.ReadInt();
            this.slot = _stream.ReadInt();
            this.crewMemberId = _stream.ReadString();
        }

        /// <summary>
        /// JSON shape with short keys: tid tower, fid floor, sid ship, sl slot, id crew member.
        /// </summary>
        public class json : TransactionV1Json
        {
            public string tid;
            public int fid;
            public int sid;
            public int sl;
            public string id;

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
            _json.sl = this.slot;
            _json.id = this.crewMemberId;
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.tid;
            this.floorId = _transactionJson.fid;
            this.shipId = _transactionJson.sid;
            this.slot = _transactionJson.sl;
            this.crewMemberId = _transactionJson.id;
        }

        /// <summary>
        /// Always false, so Merge is empty.
        /// </summary>
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        public override void Merge(TransactionV1 _other)
        {
        }

        /// <summary>
        /// Scans the tower's full crew list for an entry whose Id equals crewMemberId and stops at
        /// the first match. An empty crew, or an id not in the list, returns false. For ids A, B
        /// and C, asking for B stops on the second entry and returns true.
        /// </summary>
        public override bool CheckPreConditions(TransactionDBBase _db)
        {
            TransactionDB _database = _db as TransactionDB;
            TowersTower _tower = _database.Towers.GetTower(this.towerId);

            TowersTowerCrew _crewlist = _tower.Crew;
            System.Collections.Generic.List<TowersTowerCrewMember> _members = _crewlist.GetAllCrewMembers();
            bool _hasCrewMember = false;
            for(int _i = 0; _i < _members.Count; _i++)
            {
                if (_members[_i].Id == this.crewMemberId)
                {
                    _hasCrewMember = true;
                    break;
                }
            }
        
            return _hasCrewMember;
        }

        /// <summary>
        /// Fetches the floor by floorId and assigns the crew member to the given ship and slot.
        /// This method checks neither the ranges nor whether the crew member is already assigned,
        /// and _reapply is not used.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            TowersTower _tower = _database.Towers.GetTower(this.towerId);
            TowersTowerFloor _floor = _tower.GetFloor(this.floorId);

            _floor.AssignCrewMember(this.shipId, this.slot, this.crewMemberId);
        }

        public override void Draw()
        {
        }
    }
}
