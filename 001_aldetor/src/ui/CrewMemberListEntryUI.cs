/*
 * One pooled slot in a crew list. It shows a member's name and figure or an empty placeholder,
 * plus an optional highlight. SetCrewIdx stores the ship and crew index and builds the button id
 * from both; ship 2, crew 0 gives "2_0". Between OnShow and OnHide, a click raises Clicked with
 * the crew index. CrewMemberId is null while the slot is empty.
 */
namespace aldetor.ui {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using aldetor.transactions.db;
	using aldetor.datatypes;
	using aldetor.balancing;
	using aldetor.objectpool;
	using aldetor.sanitycheck;

	public class CrewMemberListEntryUI : Poolable, ISubUI, ISanityCheck {
		[Header("UI")]
		[SerializeField, NotNull] private SimpleButton	button;
		[SerializeField, NotNull] private GameObject	crewUI;
		[SerializeField, NotNull] private GameObject	emptyUI;
		[SerializeField, NotNull] private GameObject	highlightUI;
		[SerializeField, NotNull] private Image			figure;
		[SerializeField, NotNull] private Text			nameLabel;

		private TowerBalancing	balancing;
		private int				shipIdx;
		private int				crewIdx;
		private string			crewMemberId;

		public event Action<int> Clicked;

		public int CrewIdx {
			get {
				return crewIdx;
			}
		}

		public string CrewMemberId {
			get {
				return crewMemberId;
			}
		}

		public override void OnPooledInit() {
		}

		/// <summary>
		/// Pooled entries are reused, so clearing the highlight here means an entry never starts
		/// highlighted.
		/// </summary>
		public override void OnPooledRelease() {
			// the ship slots share the prefab but never highlight
			SetHighlight(false);
		}

		public void SetBalancing(TowerBalancing _balancing) {
			balancing = _balancing;
		}

		public void SetCrewIdx(int _shipIdx, int _crewIdx) {
			shipIdx = _shipIdx;
			crewIdx = _crewIdx;
			button.SetButtonId(shipIdx + "_" + crewIdx);
		}

		public void SetCrewMember(TowersTowerCrewMember _member) {
			crewMemberId = _member.Id;
			nameLabel.text = _member.Name;
			// If balancing is unset or the character is unknown, a reused entry keeps showing the
			// previous member's figure.
			if (balancing != null) {
				var character = balancing.CrewMember.GetCharacterById(_member.CharacterId);
				if (character != null) {
					figure.sprite = character.Figure;
				}
			}
			crewUI.SetActive(true);
			emptyUI.SetActive(false);
		}

		public void SetEmpty() {
			crewMemberId = null;
			crewUI.SetActive(false);
			emptyUI.SetActive(true);
		}

		public void SetHighlight(bool _highlight) {
			highlightUI.SetActive(_highlight);
		}

		public void OnShow() {
			button.Clicked += onButton;
		}

		public void OnHide() {
			button.Clicked -= onButton;
		}

		/// <summary>
		/// Unlike the detail panel, this raises Clicked for empty slots too, passing only the crew
		/// index.
		/// </summary>
		private void onButton(SimpleButton _btn) {
			if (Clicked != null) {
				Clicked(crewIdx);
			}
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}
	}

}
