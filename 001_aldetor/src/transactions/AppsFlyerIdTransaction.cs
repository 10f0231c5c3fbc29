/*
 * Records an id string and, on Apply, stores it in the database's meta statistics through
 * SetAppsFlyerId. Serialize/Deserialize and ToJson/fromJson each carry only that one string after
 * the base data.
 */
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;

namespace aldetor.transactions
{
    public class AppsFlyerIdTransaction : TransactionV1
    {
        public override int DBIncrement { get { return 1; } }

        /// <summary>
        /// The only payload. It is set by the constructor or by either deserialization path.
        /// </summary>
        private string appsFylerId;

        public AppsFlyerIdTransaction()
        {
        }

        public AppsFlyerIdTransaction(string _id)
        {
            this.appsFylerId = _id;
        }

        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);

            // Base data comes first so Deserialize can read the string at the same position.
            _stream.Write(this.appsFylerId);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);

            this.appsFylerId = _stream.ReadString();
        }

        public class json : TransactionV1Json
        {
            public string id;

            public json(TransactionV1 _transaction) : base(_transaction)
            {
            }
        }

        public override string ToJson()
        {
            json _json = new json(this);
            _json.id = this.appsFylerId;
            return JsonUtility.ToJson(_json);
        }

        public override void fromJson(string _json)
        {
            json _transactionJson = JsonUtility.FromJson<json>(_json);
            base.fromJson(_transactionJson);
            this.appsFylerId = _transactionJson.id;
        }

        /// <summary>
        /// Never merges, so Merge has nothing to do.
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
        /// Writes the id into the meta statistics. There are no preconditions, and _reapply is
        /// ignored.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
            TransactionDB _database = _db as TransactionDB;
            _database.Statistics.meta.SetAppsFlyerId(this.appsFylerId);
        }

        public override void Draw()
        {
        }
    }
}
