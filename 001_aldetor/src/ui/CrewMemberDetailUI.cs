/*
 * Shows one crew member in a detail panel: the name, the figure from the tower balancing data and
 * up to two perks, or an empty placeholder instead. To compare the member with another one, a
 * caller runs ClearStats, then SetPerkIndicator for each perk difference and AddRemovedPerk for
 * each perk this member lacks. SetCrewMember resets none of those marks; only ClearStats and
 * SetEmpty do. A button click is passed on as Clicked only between OnShow and OnHide, and only
 * while a member is set.
 */
namespace aldetor.ui {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using aldetor.transactions.db;
	using aldetor.datatypes;
	using aldetor.balancing;
	using aldetor.sanitycheck;
	using aldetor.crewmember;

	public class CrewMemberDetailUI : MonoBehaviour, ISubUI, ISanityCheck {
		[Header("UI")]
		[SerializeField, NotNull] private StatefulButton	button;
		[SerializeField, NotNull] private GameObject		crewUI;
		[SerializeField, NotNull] private GameObject		emptyUI;
		[SerializeField, NotNull] private Image				figure;
		[SerializeField, NotNull] private Text				nameLabel;

		[Header("Perks")]
		[SerializeField, NotNull] private CrewMemberPerkUI	perk1;
		[SerializeField, NotNull] private CrewMemberPerkUI	perk2;
		[SerializeField, NotNull] private CrewMemberPerkUI	removedPerk1;
		[SerializeField, NotNull] private CrewMemberPerkUI	removedPerk2;

		/// <summary>
		/// Optional; while it is unset, SetCrewMember fills in the name and perks but leaves the
		/// figure sprite unchanged.
		/// </summary>
		private TowerBalancing			balancing;
		private TowersTowerCrewMember	crewMember;

		public event Action Clicked;

		public void SetBalancing(TowerBalancing _balancing) {
			balancing = _balancing;
		}

		public void OnShow() {
			button.Clicked += onButton;
		}

		public void OnHide() {
			button.Clicked -= onButton;
		}

		public void SetEmpty() {
			crewMember = null;
			ClearStats();
			crewUI.SetActive(false);
			emptyUI.SetActive(true);
		}

		public void SetCrewMember(TowersTowerCrewMember _member) {
			crewMember = _member;
			nameLabel.text = _member.Name;
			// When balancing is unset or the character id is unknown, the figure keeps the sprite
			// of the previously shown member.
			if (balancing != null) {
				var character = balancing.CrewMember.GetCharacterById(_member.CharacterId);
				if (character != null) {
					figure.sprite = character.Figure;
				}
			}

			var perks = _member.Perks;
			// Only two perk slots exist, so perks past the second are not shown and unused slots
			// are hidden. Example: a member with one perk shows perk1 and hides perk2.
			var perkUIs = new CrewMemberPerkUI[] { perk1, perk2 };
			for (int i = 0; i < perkUIs.Length; i++) {
				perkUIs[i].gameObject.SetActive(i < perks.Count);
				if (i < perks.Count) {
					perkUIs[i].SetPerk(perks[i].Type, perks[i].Value);
				}
			}

			crewUI.SetActive(true);
			emptyUI.SetActive(false);
		}

		/// <summary>
		/// Drops the arrows and the removed perks.
		/// </summary>
		public void ClearStats() {
			perk1.SetIndicator(CrewMemberPerkUI.IndicatorState.None);
			perk2.SetIndicator(CrewMemberPerkUI.IndicatorState.None);
			removedPerk1.gameObject.SetActive(false);
			removedPerk2.gameObject.SetActive(false);
		}

		/// <summary>
		/// An arrow at the shown perk of that type: up for a gain, down for a loss.
		/// </summary>
		public void SetPerkIndicator(CrewMemberPerkTypes _type, float _diff) {
			var state = CrewMemberPerkUI.IndicatorState.None;
			if (_diff > 0) {
				state = CrewMemberPerkUI.IndicatorState.Up;
			} else if (_diff < 0) {
				state = CrewMemberPerkUI.IndicatorState.Down;
			}

			var perkUIs = new CrewMemberPerkUI[] { perk1, perk2 };
			for (int i = 0; i < perkUIs.Length; i++) {
				// Only visible slots are matched, so a perk type left in a slot that was hidden
				// for this member gets no arrow.
				if (perkUIs[i].gameObject.activeSelf && perkUIs[i].PerkType == _type) {
					perkUIs[i].SetIndicator(state);
				}
			}
		}

		/// <summary>
		/// Shows a perk that the assigned member has and this one lacks, valued "- - -" with a down arrow.
		/// </summary>
		public void AddRemovedPerk(CrewMemberPerkTypes _type) {
			// Fills removedPerk1 first and then removedPerk2. Once both are visible, further calls
			// keep overwriting removedPerk2 until ClearStats hides both.
			var removedUI = removedPerk1.gameObject.activeSelf ? removedPerk2 : removedPerk1;
			removedUI.gameObject.SetActive(true);
			removedUI.SetPerk(_type, 0);
			removedUI.SetIndicator(CrewMemberPerkUI.IndicatorState.Down);
		}

		private void onButton(StatefulButton _btn) {
			// A click on an empty panel raises nothing, because SetEmpty clears crewMember.
			if (crewMember != null && Clicked != null) {
				Clicked();
			}
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}
	}

}
