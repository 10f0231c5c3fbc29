/*
 * Sets up a new game's starting data: install version, AB group and platform go into the
 * statistics meta data, and the first floor of Tower_01 is claimed at level 1. The three strings
 * are filled through their setters after the default constructor, so a setter that is never called
 * leaves its field null, and that null is stored and applied. Serialize/Deserialize and
 * ToJson/fromJson carry the three strings in the same order. Apply has no preconditions, and the
 * transaction never merges.
 */
using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class InitGameTransaction : TransactionV1
	{
		public class json : TransactionV1Json
		{
			public string iv		= null;
			public string ab		= null;
			public string pl		= null;
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string installVersion		= null;
		/// <summary>
		/// Filled only through SetABGroup; the default null is kept otherwise.
		/// </summary>
		private string abGroup				= null;
		private string platform				= null;

		//-----------------------------------------------------------------------
		public InitGameTransaction() {}

		//-----------------------------------------------------------------------
		public override int DBIncrement
		{
			get { return 1; }
		}
		
		//-----------------------------------------------------------------------
		public void SetInstallVersion(string _installVersion)
		{
			installVersion = _installVersion;
		}
		
		//-----------------------------------------------------------------------
		public void SetABGroup(string _abGroup)
		{
			abGroup = _abGroup;
		}
		
		//-----------------------------------------------------------------------
		public void SetPlatform(string _platform)
		{
			platform = _platform;
		}

		//-----------------------------------------------------------------------
		public override void Serialize(DataStream _stream)
		{
			base.Serialize(_stream);
			
			// The order installVersion, abGroup, platform must match the reads in Deserialize.
			_stream.Write(installVersion);
			_stream.Write(abGroup);
			_stream.Write(platform);
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);
			
			installVersion = _stream.ReadString();
			abGroup = _stream.ReadString();
			platform = _stream.ReadString();
		}

		//-----------------------------------------------------------------------
		public override string ToJson()
		{
			json j = new json(this);
			
			// iv, ab and pl are the stored JSON keys, so renaming the json fields would leave data
			// written with these keys unread.
			j.iv = installVersion;
			j.ab = abGroup;
			j.pl = platform;
						
			return JsonUtility.ToJson(j);
		}
		
		//-----------------------------------------------------------------------
		public override void fromJson(string _json)
		{
			json j = JsonUtility.FromJson<json>(_json);
			base.fromJson(j);

			installVersion = j.iv;
			abGroup = j.ab;
			platform = j.pl;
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
			// A database of any other type makes db null, and the first call throws.
			TransactionDB db = _db as TransactionDB;
			
			db.Statistics.meta.SetInstallVersion(installVersion);
			db.Statistics.meta.SetABGroup(abGroup);
			db.Statistics.meta.SetPlatform(platform);
			
			// claiming the first floor //
			TowersTower tower = db.Towers.GetTower("Tower_01");
			// The tower id is fixed in code and the floor is looked up with 1; neither result is
			// checked for null, so Apply needs both to exist.
			TowersTowerFloor floorEntry = tower.GetFloor(1);
			floorEntry.SetClaimed();
			// Set after claiming, so the first floor starts at level 1.
			floorEntry.SetLevel(1);
		}
	}
}
