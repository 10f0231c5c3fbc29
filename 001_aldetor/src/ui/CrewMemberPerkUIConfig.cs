/*
 * An editor-made asset that maps each perk type to an icon and a localized name. GetPerkUI scans
 * the list in order and returns the first entry of the given type, or null if none matches. If a
 * type is listed twice, the later entry is never returned.
 */
namespace aldetor.ui {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using aldetor.config;
	using aldetor.datatypes;
	using aldetor.crewmember;

	[CreateAssetMenu(menuName = "AldeTor/UI/Crew Member Perk UI")]
	public class CrewMemberPerkUIConfig : ScriptableObject {
		[Serializable]
		public class PerkUI {
			[SerializeField] private CrewMemberPerkTypes type;
			[SerializeField, PreviewSprite] private Sprite icon;
			[SerializeField] private LocalizableTextProperty name = new LocalizableTextProperty();

			public CrewMemberPerkTypes Type { get { return type; } }
			public Sprite Icon { get { return icon; } }
			public string Name { get { return name.LocalizedText; } }
		}

		[SerializeField] private List<PerkUI> perks = new List<PerkUI>();

		public PerkUI GetPerkUI(CrewMemberPerkTypes _type) {
			for (int i = 0; i < perks.Count; i++) {
				if (perks[i].Type == _type) {
					return perks[i];
				}
			}
			return null;
		}
	}

}
