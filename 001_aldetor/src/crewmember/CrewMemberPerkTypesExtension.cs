/*
 * Sorts crew perk types into two fixed sets, one for perks shown as percentages and one for perks
 * whose sign is flipped for display. Both sets are filled once by the static constructor. The sets
 * are then used to format perk values as text.
 */
namespace aldetor.crewmember { 
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using aldetor.datatypes;
	
	public static class CrewMemberPerkTypesExtension {
		
		static private HashSet<CrewMemberPerkTypes> percentPerk;
		static private HashSet<CrewMemberPerkTypes> negativePerk;

		public static bool isPercentage(this CrewMemberPerkTypes _type) {
			return percentPerk.Contains(_type);
		}
		
		public static bool isNegative(this CrewMemberPerkTypes _type) {
			return negativePerk.Contains(_type);
		}

		/// <summary>
		/// Values of zero or more get a leading plus, and negative values keep their own minus
		/// sign. Percentage perks are stored as fractions, so 0.25 becomes "+25%", while a flat
		/// value of 3.6 becomes "+4".
		/// </summary>
		public static string formatValueString(this CrewMemberPerkTypes _type, float _val) {
			string prefix = String.Empty;
			if (_val >= 0) {
				prefix = "+";
			}

			if (_type.isPercentage()) {
				return prefix + Mathf.Round(_val * 100) + "%";
			} else {
				return prefix + Mathf.Round(_val).ToString();
			}
		}
		
		static CrewMemberPerkTypesExtension() {
			percentPerk = new HashSet<CrewMemberPerkTypes>();
			percentPerk.Add(CrewMemberPerkTypes.Income);
			percentPerk.Add(CrewMemberPerkTypes.OfflineIncome);
			percentPerk.Add(CrewMemberPerkTypes.Duration);
			percentPerk.Add(CrewMemberPerkTypes.ExtraLootChance);

			negativePerk = new HashSet<CrewMemberPerkTypes>();
			// Duration is in both sets: it is displayed as a percent, and callers such as the list
			// screen multiply its value by -1.
			negativePerk.Add(CrewMemberPerkTypes.Duration);
		}
	}

}
