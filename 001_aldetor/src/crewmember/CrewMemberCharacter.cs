/*
 * Read-only look of a crew member as set in the inspector: an id, matched by
 * CrewMemberDropConfig.GetCharacterById, plus a species, a gender and a sprite.
 */
namespace aldetor.crewmember {
	using System;
	using UnityEngine;
	using aldetor.datatypes;

	[Serializable]
	public class CrewMemberCharacter {
		[SerializeField] private string id;
		[SerializeField] private CrewMemberSpecies species;
		[SerializeField] private CrewMemberGender gender;
		[SerializeField, PreviewSprite] private Sprite figure;

		public string Id { get { return id; } }
		public CrewMemberSpecies Species { get { return species; } }
		public CrewMemberGender Gender { get { return gender; } }
		public Sprite Figure { get { return figure; } }
	}

}
