/*
 * Stores a single identifier string in the statistics meta data. The constructor keeps the string.
 * Serialize and Deserialize carry it after the base fields, and ToJson and fromJson map it to the
 * json field id. Apply passes it to Statistics.meta.SetIDFA. The transaction never merges and
 * always passes its precondition check.
 */
using aldetor.util;
using aldetor.transactions.db;

using UnityEngine;

namespace aldetor.transactions
{
	public class IDFATransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			/// <summary>
			/// Short JSON key for the identifier; it stays null when no value is set or read.
			/// </summary>
			public string id		= null;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string idfa					 = null;

		//-----------------------------------------------------------------------
		public IDFATransaction() {}
		
		//-----------------------------------------------------------------------
		public IDFATransaction(string _id)
		{
			// Kept as given, null included; nothing checks the value before Apply hands it on.
			idfa = _id;
		}
		
		//-----------------------------------------------------------------------
		public override int DBIncrement
		{
			get { return 1; }
		}
		
		//-----------------------------------------------------------------------
		public override void Serialize(DataStream _stream)
		{
			base.Serialize(_stream);
			
			// Written right after the base fields, so Deserialize must read it at the same
			// position.
			_stream.Write(idfa);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			idfa = _stream.ReadString();
		}

		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);

			j.id = idfa;
						
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			// Base fields are restored from the same parsed object before the identifier is
			// copied.
			base.fromJson(j);

			idfa = j.id;
		}

		//-----------------------------------------------------------------------
		public override bool CanBeMerged(TransactionV1 _other)
		{
			return false;
		}

		//-----------------------------------------------------------------------
		public override void Merge(TransactionV1 _other) {}

		//-----------------------------------------------------------------------
		public override bool CheckPreConditions(TransactionDBBase _db)
		{
			return true;
		}
		
		//-----------------------------------------------------------------------
		public override void Apply(
			TransactionDBBase _db,
			bool _reapply
		) {
			// A database of any other type makes db null, and the next call then throws.
			TransactionDB db = _db as TransactionDB;
			
			db.Statistics.meta.SetIDFA(idfa);
		}

		//-----------------------------------------------------------------------
		public override void Draw()
		{
			// DO NOTHING //
		}
	}
}
