/*
 * Carries a named event with a float value through the transaction log. It serializes to the
 * binary DataStream and to JSON, never merges, always passes its preconditions and leaves the
 * database unchanged when applied.
 */
using UnityEngine;
using aldetor;
using aldetor.transactions.db;
using aldetor.util;

namespace aldetor.transactions
{
    public class TrackingTransaction : TransactionV1
    {

        // --------------------------------------------------------------------------------------- Member variables ---
        private string name;
        /// <summary>
        /// After the parameterless constructor both fields stay null and 0 until Deserialize or
        /// fromJson fills them.
        /// </summary>
        private float value;

        // ------------------------------------------------------------- Properties ---

        public TrackingTransaction() {}

        public TrackingTransaction(string _eventName, float _value)
        {
            name = _eventName;
            value = _value;
        }

        public override int DBIncrement {
            get { return 1; }
        }

        /// <summary>
        /// The write order must match Deserialize: base data, then name, then value.
        /// </summary>
        public override void Serialize(DataStream _stream)
        {
            base.Serialize(_stream);
            _stream.Write(name);
            _stream.Write(value);
        }

        public override void Deserialize(DataStream _stream)
        {
            base.Deserialize(_stream);
            name = _stream.ReadString();
            value = _stream.ReadFloat();
        }

        #region JSON

        /// <summary>
        /// Short JSON keys: na holds the event name and va holds its value.
        /// </summary>
        public class json : TransactionV1Json
        {
            public string na;
            public float va;

            public json(TransactionV1 _transaction) : base(_transaction) { }
        }

        public override string ToJson()
        {
            json j = new json(this);
            j.na = name;
            j.va = value;
            return JsonUtility.ToJson(j);
        }

        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            base.fromJson(j);
            name = j.na;
            value = j.va;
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
        /// Applying changes no state, so replaying this transaction does not affect the database.
        /// </summary>
        public override void Apply(TransactionDBBase _db, bool _reapply)
        {
        }
    }
}
