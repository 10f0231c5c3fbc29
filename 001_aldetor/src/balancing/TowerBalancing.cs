/*
 * Describes one tower as an asset: an id, ad boost durations, crew member and crit settings, the
 * prefabs for the special floors, and an ordered list of floor assets. Floors are found by a
 * 1-based id: id n maps to entry n-1, and any id outside the list gives null. DoSanityCheck fails
 * when no floors exist or any floor entry is null, and it also runs attribute checks and a
 * duplicate check keyed on the tower id.
 */
using System;
using System.Linq;
using aldetor.crewmember;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.sanitycheck;
using aldetor.ships;
using UnityEngine;


namespace aldetor.balancing
{
	[CreateAssetMenu(menuName = "AldeTor/Balancing/Tower")]
	public class TowerBalancing : ScriptableObject, ISanityCheck
	{
		#region Editor Variables

		[SerializeField]
		private string id;


        [Header("Ad Boosts")]

		[SerializeField()]
		private CFTimeSpan doubleIncome = new CFTimeSpan();

		[SerializeField()]
		private CFTimeSpan doubleIncomeMax = new CFTimeSpan();


	    [Header("Crew Member")]
		[SerializeField()]
		[NotNull()]
		private CrewMemberDropConfig crewMember;

		[SerializeField()]
		private float critBoostFactor;

		[Header("Prefabs")]
		[SerializeField()]
		[NotNull()]
		private RoofFloorUI roofPrefab;

        [SerializeField()]
        [NotNull()]
		private ConstructionFloorUI constructionPrefab;

		[SerializeField()]
		[NotNull()]
		private ResearchFloorUI researchFloorPrefab;

		[SerializeField()]
		[NotNull()]
		private BasementFloorUI basementFloorPrefab;

		[Header("Floor-Balancing")]
		[SerializeField()]
		private int maxFloorLevel;

		[SerializeField()]
		private FloorList floors = new FloorList();
		#endregion

		#region Properties

		public string Id { get { return id; } }

        public TimeSpan DoubleIncomeAdBoost { get { return doubleIncome.Timespan; } }
        public TimeSpan DoubleIncomeAdBoostMax { get { return doubleIncomeMax.Timespan; } }

		public CrewMemberDropConfig CrewMember { get { return crewMember; } }
		public float CritBoostFactor { get { return critBoostFactor; } }

		public RoofFloorUI RoofPrefab { get { return roofPrefab; } }
        public ConstructionFloorUI ConstructionPrefab { get { return constructionPrefab; } }
		public ResearchFloorUI ResearchFloorPrefab { get { return researchFloorPrefab; } }
		public BasementFloorUI BasementFloorPrefab { get { return basementFloorPrefab; } }

		public int MaxFloorLevel { get { return maxFloorLevel; } }

		#endregion

		#region Floor Access

		public FloorBalancing GetFloor(int _id)
		{
			// Id 1 reads entry 0, while id 0 or an id above FloorCount returns null; a null list
			// element is also returned as is.
			int idx = _id - 1;
			if (idx >= 0 && idx < floors.Count)
			{
				return floors[idx];
			}
			return null;
		}

        public int FloorCount { get { return floors.Count; } }

		#endregion
		#region Sanity Check

		public bool DoSanityCheck(ISanityCheckLogger _log)
		{
			bool result = true;
			result &= SanityCheckUtil.checkAttributes(this, _log); 
			//make sure that there are floors

			if (floors.Count == 0)
			{
				result = false;
				// These floor checks log through Debug.LogWarning with this asset as the context,
				// not through _log.
				Debug.LogWarning("Tower has no Floors defined!", this);
			}

			//Check that floors are not null
			for (int i = 0; i < floors.Count; i++)
			{
				if (floors[i] == null)
				{
					result = false;
					Debug.LogWarning("Tower contains a null Floor (idx: " + i + ") !", this);
				}
			}


			// The lambda hands each tower's id to SanityCheckUtil.checkDuplicates as the key that
			// is compared.
			result &= SanityCheckUtil.checkDuplicates<TowerBalancing>((TowerBalancing tower)=>{return tower.id;});
			return result;
		}

        #endregion
    }
}
