/*
 * Balancing asset for hiring crew members. It holds a cost table indexed by how many members there
 * are, weighted tiers each with a perk count and perk ranges, and lists of characters and names.
 * GenerateRandomPerks first rolls a tier by weight, then draws distinct perk ranges from that tier
 * and rounds each value. The character and name pickers work independently of the perks.
 */
namespace aldetor.crewmember {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using aldetor.balancing;
	using aldetor.transactions.db;

	[CreateAssetMenu(menuName = "AldeTor/Balancing/Crew Member Drop")]
	public class CrewMemberDropConfig : ScriptableObject {

		[Serializable]
		public class PerkRange {
			[SerializeField] private CrewMemberPerkTypes type;
			// Duration is lower-is-better, so its range is negative
			[SerializeField] private float min;
			[SerializeField] private float max;

			public CrewMemberPerkTypes Type { get { return type; } }

			// rounded to what the UI shows: whole percent, or whole numbers (levels)
			public float GetRandomValue() {
				float val = UnityEngine.Random.Range(min, max);
				if (type.isPercentage()) {
					// For example, 0.1267 becomes 12.67, is rounded to 13 and divided back to
					// 0.13. A negative Duration value such as -0.127 ends up as -0.13.
					return Mathf.Round(val * 100) / 100;
				}
				// For example, 2.6 becomes 3.
				return Mathf.Round(val);
			}
		}

		[Serializable]
		public class Tier {
			// relative to the other tiers' chances
			[SerializeField] private float chance;
			[SerializeField] private int perkCount;
			[SerializeField] private List<PerkRange> perks = new List<PerkRange>();

			public float Chance { get { return chance; } }
			public int PerkCount { get { return perkCount; } }
			public List<PerkRange> Perks { get { return perks; } }
		}

		[Serializable]
		public class NameList {
			[SerializeField] private CrewMemberSpecies species;
			[SerializeField] private CrewMemberGender gender;
			[SerializeField] private List<string> names = new List<string>();

			public CrewMemberSpecies Species { get { return species; } }
			public CrewMemberGender Gender { get { return gender; } }
			public List<string> Names { get { return names; } }
		}

		[Header("Costs")]
		// the n-th crew member costs costs[n-1]; the last one repeats
		[SerializeField] private DoubleList costs = new DoubleList();

		[Header("Perks")]
		// tier 1 first
		[SerializeField] private List<Tier> tiers = new List<Tier>();

		[Header("Looks")]
		[SerializeField] private List<CrewMemberCharacter> characters = new List<CrewMemberCharacter>();
		[SerializeField] private List<NameList> names = new List<NameList>();

		public double GetCost(int _count) {
			// Counts of 0 or less map to the first entry. With three costs, a count of 1 gives
			// index 0 and a count of 5 gives index 2.
			int idx = Mathf.Clamp(_count - 1, 0, costs.Count - 1);
			return costs[idx];
		}

		public List<TowersTowerCrewMemberPerk> GenerateRandomPerks(out int _tier) {
			int tierIdx = getRandomTierIdx();
			// The tier passed out is 1-based, one more than the list index.
			_tier = tierIdx + 1;

			// each perk type at most once
			List<PerkRange> candidates = new List<PerkRange>(tiers[tierIdx].Perks);
			List<TowersTowerCrewMemberPerk> perks = new List<TowersTowerCrewMemberPerk>();
			for (int i = 0; i < tiers[tierIdx].PerkCount; i++) {
				int pick = UnityEngine.Random.Range(0, candidates.Count);
				perks.Add(new TowersTowerCrewMemberPerk(candidates[pick].Type, candidates[pick].GetRandomValue()));
				candidates.RemoveAt(pick);
			}
			return perks;
		}

		/// <summary>
		/// Weighted draw. With chances 70, 25 and 5 the sum is 100. A roll of 80 gives 80 - 70 =
		/// 10, which is not below 0, then 10 - 25 = -15, so index 1 is returned. The last tier
		/// covers a roll equal to the sum, because Random.value can return 1.
		/// </summary>
		private int getRandomTierIdx() {
			float sum = 0;
			for (int i = 0; i < tiers.Count; i++) {
				sum += tiers[i].Chance;
			}

			float roll = UnityEngine.Random.value * sum;
			for (int i = 0; i < tiers.Count; i++) {
				roll -= tiers[i].Chance;
				if (roll < 0) {
					return i;
				}
			}
			return tiers.Count - 1;
		}

		public CrewMemberCharacter GetRandomCharacter() {
			// The integer Random.Range excludes its upper bound, so every character is equally
			// likely.
			return characters[UnityEngine.Random.Range(0, characters.Count)];
		}

		public CrewMemberCharacter GetCharacterById(string _id) {
			for (int i = 0; i < characters.Count; i++) {
				if (characters[i].Id == _id) {
					return characters[i];
				}
			}
			// Returns null when no character has that id.
			return null;
		}

		/// <summary>
		/// Uses the first list matching both species and gender, and returns an empty string when
		/// no list matches.
		/// </summary>
		public string GenerateRandomName(CrewMemberSpecies _species, CrewMemberGender _gender) {
			for (int i = 0; i < names.Count; i++) {
				if (names[i].Species == _species && names[i].Gender == _gender) {
					return names[i].Names[UnityEngine.Random.Range(0, names[i].Names.Count)];
				}
			}
			return string.Empty;
		}
	}

}
