/*
 * Records the hiring of a crew member into a tower, the resulting credit balance, and whether a
 * rewarded ad was watched for it. The constructor snapshots the crew member and the ad flag, and
 * SetCreditsBalance must add the balance and timestamp afterwards. Serialize/Deserialize and
 * ToJson/fromJson carry every field after the base data, with the ad flag last. Apply updates the
 * tower crew and the credits, and counts one rewarded ad only when the flag is set.
 */
using System;
using System.Collections.Generic;
using aldetor.crewmember;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class AddCrewMemberTransaction_v2 : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        private string towerId;

        private string crewMemberId;
        private string name;
        private string characterId;
        private int tier;
        private double purchaseCost;
        private List<KeyValuePair<CrewMemberPerkTypes, float>> perks = new List<KeyValuePair<CrewMemberPerkTypes, float>>();

        private double creditsBalance;
        private DateTime time;
        /// <summary>
        /// Set only by the constructor or by deserialization. When true, Apply raises the
        /// rewarded-ads statistic by one.
        /// </summary>
        private bool adWatched;

        public AddCrewMemberTransaction_v2()
        {
        }

        /// <summary>
        /// Scalar fields are copied and every perk becomes a new KeyValuePair struct, so the
        /// recorded perks do not follow later edits to _crewMember. The balance and time remain
        /// default until SetCreditsBalance.
        /// </summary>
        public AddCrewMemberTransaction_v2(string _towerId, bool _adWatched, TowersTowerCrewMember _crewMember)
        {
            this.towerId = _towerId;

            this.crewMemberId   = _crewMember.Id;
            this.name           = _crewMember.Name;
            this.characterId    = _crewMember.CharacterId;
            this.tier           = _crewMember.Tier;
            this.purchaseCost   = _crewMember.PurchaseCost;
            this.perks.Clear();
            foreach(TowersTowerCrewMemberPerk _perk in _crewMember.Perks)
            {
                this.perks.Add(new KeyValuePair<CrewMemberPerkTypes, float>(_perk.Type, _perk.Value));
            }

            this.adWatched = _adWatched;
        }

        /// <summary>
        /// Must run before Serialize, ToJson or Apply. If it is skipped, Apply writes credits of 0
        /// stamped DateTime.MinValue.
        /// </summary>
        public void SetCreditsBalance(double _creditsBalance, DateTime _timestamp)
        {
            this.creditsBalance     = _creditsBalance;
            this.time               = _timestamp;
        }

        public override void Serialize(DataStream _stream)
        {
            // Field order here must match Deserialize exactly, because the stream has no field
            // names and a mismatch shifts every later read.
            base.Serialize(_stream);

            _stream.Write(this.towerId);

            _stream.Write(this.crewMemberId);
            _stream.Write(this.name);
            _stream.Write(this.characterId);
            _stream.Write(this.tier);
            _stream.Write(this.purchaseCost);
            // A count is written, then an int type and a float value for each perk. Three perks
            // write 3 followed by three int/float pairs.
            _stream.Write(this.perks.Count);
            foreach(KeyValuePair<CrewMemberPerkTypes, float> _perk in this.perks)
            {
                _stream.Write((int)_perk.Key);
                _stream.Write(_perk.Value);
            }

            _stream.Write(this.creditsBalance);
            _stream.Write(this.time);
            // The ad flag is written last, and Deserialize reads it last.
            _stream.Write(this.adWatched);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.towerId = _stream.ReadString();

            this.crewMemberId   = _stream.ReadString();
            this.name           = _stream.ReadString();
            this.characterId    = _stream.ReadString();
            this.tier           = _stream.ReadInt();
            this.purchaseCost   = _stream.ReadDouble();
            int _perkCount = _stream.ReadInt();
            this.perks.Clear();
            for(int _i = 0; _i < _perkCount; _i++)
            {
                // Arguments are evaluated left to right, so the type int is read before the float
                // value, as they were written.
                this.perks.Add(new KeyValuePair<CrewMemberPerkTypes, float>((CrewMemberPerkTypes)_stream.ReadInt(), _stream.ReadFloat()));
            }

            this.creditsBalance = _stream.ReadDouble();
            this.time           = _stream.ReadDateTime();
            this.adWatched      = _stream.ReadBool();
        }

        /// <summary>
        /// JSON form of one perk, with t for the type and v for the value.
        /// </summary>
        [Serializable]
        public class jsonPerk
        {
            public CrewMemberPerkTypes t;
            public float v;

            public jsonPerk()
            {
            }

            public jsonPerk(CrewMemberPerkTypes _type, float _value)
            {
                this.t = _type;
                this.v = _value;
            }
        }

        /// <summary>
        /// JSON shape using short keys. ad mirrors adWatched, and time holds the ToUnixtime value.
        /// </summary>
        [Serializable]
        public class json : TransactionV1Json
        {
            public string tid;
            public string id;
            public string na;
            public string cid;
            public int ti;
            public double pc;
            public List<jsonPerk> pe = new List<jsonPerk>();
            public double crb;
            public int time;
            public bool ad;

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.tid = this.towerId;
            _json.id = this.crewMemberId;
            _json.na = this.name;
            _json.cid = this.characterId;
            _json.ti = this.tier;
            _json.pc = this.purchaseCost;
            _json.pe.Clear();
            foreach(KeyValuePair<CrewMemberPerkTypes, float> _perk in this.perks)
            {
                _json.pe.Add(new jsonPerk(_perk.Key, _perk.Value));
            }
            _json.crb = this.creditsBalance;
            // fromJson restores this with TimeUtil.FromUnixtime, and the two conversions must stay
            // paired.
            _json.time = this.time.ToUnixtime();
            _json.ad = this.adWatched;
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            // Base fields are restored from the same parsed object before this class's own fields.
            base.fromJson(_transactionJson);
            this.towerId = _transactionJson.tid;
            this.crewMemberId = _transactionJson.id;
            this.name = _transactionJson.na;
            this.characterId = _transactionJson.cid;
            this.tier = _transactionJson.ti;
            this.purchaseCost = _transactionJson.pc;
            this.perks.Clear();
            foreach(jsonPerk _perk in _transactionJson.pe)
            {
                this.perks.Add(new KeyValuePair<CrewMemberPerkTypes, float>(_perk.t, _perk.v));
            }
            this.creditsBalance = _transactionJson.crb;
            this.time = TimeUtil.FromUnixtime(_transactionJson.time);
            this.adWatched = _transactionJson.ad;
        }

        /// <summary>
        /// Returns false in every case, so Merge is left empty.
        /// </summary>
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        public override void Merge(TransactionV1 _other)
        {
        }

        /// <summary>
        /// Performs no checks, so Apply is never blocked here.
        /// </summary>
        public override bool CheckPreConditions(TransactionDBBase _db)
        {
            return true;
        }

        /// <summary>
        /// Stores the crew member on the tower found by towerId, then sets credits to the recorded
        /// balance and time. The rewarded-ad counter goes up once only if adWatched is true, and
        /// _reapply is not consulted.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            TowersTower _tower = _database.Towers.GetTower(this.towerId);
            _tower.Crew.SetCrewMember(this.crewMemberId, this.name, this.characterId, this.tier, this.purchaseCost, this.perks);

            _database.Inventory.currencies.SetCredits(this.creditsBalance, this.time);

            if (this.adWatched)
            {
                _database.Statistics.ads.IncRewardedAds();
            }
        }

        public override void Draw()
        {
        }
    }
}
