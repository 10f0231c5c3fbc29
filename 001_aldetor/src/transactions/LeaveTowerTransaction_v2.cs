/*
 * Records leaving a tower with its leave time and each floor's progress values, keyed by floor id.
 * The binary form writes the map's size, then each floor id, its array length and the floats, and
 * Deserialize reads that layout back in the same order. For JSON each map pair becomes a jsonEntry
 * in a list, because JsonUtility does not handle a Dictionary, and fromJson turns the list back
 * into the map. Apply writes the leave time with SetLeaveTime, sets a pending idle reward, clears
 * the suspended floors and refills them from the map.
 */
using System;
using System.Collections.Generic;

using aldetor.util;
using aldetor.transactions.db;


using UnityEngine;

namespace aldetor.transactions
{
	public class LeaveTowerTransaction_v2 : TransactionV1
	{
		/// <summary>
		/// Serializable so JsonUtility can write each list item: fi is the floor id and p its
		/// progress values.
		/// </summary>
		[Serializable]
		public class jsonEntry
		{
			public int fi							= 0;
			public List<float> p					= new List<float>();
			
			//-----------------------------------------------------------------------
			public jsonEntry() {}
		}
		
		//-----------------------------------------------------------------------
		public class json : TransactionV1Json
		{
			public string ti						= null;
			public int time							= 0;
			public List<jsonEntry> p				= new List<jsonEntry>();
			
			//-----------------------------------------------------------------------
			public json(TransactionV1 _transaction) : base(_transaction) {}
		}

		//-----------------------------------------------------------------------
		private string towerId				= null;
		private DateTime timestamp;
		/// <summary>
		/// Maps floor id to progress values. The constructor stores the caller's dictionary
		/// reference, so the caller and this transaction share one instance, and Deserialize or
		/// fromJson clear that shared instance.
		/// </summary>
		private Dictionary<int, float[]> progress
											= new Dictionary<int, float[]>();

		//-----------------------------------------------------------------------
		public LeaveTowerTransaction_v2() {}
		
		//-----------------------------------------------------------------------
		public LeaveTowerTransaction_v2(
			string _towerId,
			DateTime _timestamp,
			Dictionary<int, float[]> _progress
		) {
			towerId = _towerId;
			timestamp = _timestamp;
			progress = _progress;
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
			
			_stream.Write(towerId);
			_stream.Write(timestamp);
			
			// For example {2: [1.0], 5: []} is written as 2, then 2, 1, 1.0, then 5, 0, in the
			// dictionary's enumeration order. A null array would throw on Value.Length.
			_stream.Write(progress.Count);
			foreach(KeyValuePair<int, float[]> entry in progress)
			{
				_stream.Write(entry.Key);
				_stream.Write(entry.Value.Length);
				for(int i = 0; i < entry.Value.Length; ++i)
				{
					_stream.Write(entry.Value[i]);
				}
			}
		}
		
		//-----------------------------------------------------------------------
		public override void Deserialize(DataStream _stream)
		{
			base.Deserialize(_stream);

			towerId = _stream.ReadString();
			timestamp = _stream.ReadDateTime();
			
			int count = _stream.ReadInt();
			// Emptied before refilling; a floor id repeated in the stream makes Add throw.
			progress.Clear();
			for(int i = 0; i < count; ++i)
			{
				int floorId = _stream.ReadInt();
				int c = _stream.ReadInt();
				// A stored length of 0 gives an empty array rather than null.
				float[] p = new float[c];
				for(int k = 0; k < c; ++k)
				{
					p[k] = _stream.ReadFloat();
				}
				progress.Add(floorId, p);
			}
		}
		
		//-----------------------------------------------------------------------
        public override string ToJson()
        {
        	json j = new json(this);
        	j.ti = towerId;
			j.time = TimeUtil.ToUnixtime(timestamp);
			
			foreach(KeyValuePair<int, float[]> entry in progress)
			{
				jsonEntry je = new jsonEntry();
				je.fi = entry.Key;
				// The array is copied into a List, which JsonUtility can serialize.
				je.p = new List<float>(entry.Value);
				j.p.Add(je);
			}
			
            return JsonUtility.ToJson(j);
        }
        
        //-----------------------------------------------------------------------
        public override void fromJson(string _json)
        {
            json j = JsonUtility.FromJson<json>(_json);
            base.fromJson(j);
            
            towerId = j.ti;
			timestamp = TimeUtil.FromUnixtime(j.time);
			
			progress.Clear();
			foreach(jsonEntry je in j.p)
			{
				// A floor id appearing twice in the JSON list makes Add throw an
				// ArgumentException.
				progress.Add(je.fi, je.p.ToArray());
			}
        }

        //-----------------------------------------------------------------------
        public override bool CanBeMerged(TransactionV1 _other)
        {
            return false;
        }

        //-----------------------------------------------------------------------
        public override void Merge(TransactionV1 _other)
        {
		}
		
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
			TransactionDB db = _db as TransactionDB;;
			// The tower lookup is not checked for null, so towerId must name an existing tower.
			TowersTowerSuspendState suspendEntry = db.Towers.GetTower(towerId).SuspendState;
			
			suspendEntry.SetLeaveTime(timestamp);
			suspendEntry.SetPendingIdleReward();
			// The loop below refills the floors only after they are cleared, so the resulting
			// floor entries come only from this map.
			suspendEntry.ClearFloors();
			foreach(KeyValuePair<int, float[]> entry in progress)
			{
				TowersTowerFloorSuspendState floorEntry = suspendEntry.GetFloor(entry.Key);
				floorEntry.SetProgress(entry.Value);
			}
		}

		//-----------------------------------------------------------------------
		public override void Draw()
		{
			// DO NOTHING //
		}
	}
}
