/*
 * Displays one crew perk as an icon, an optional name label, a formatted value and optional up and
 * down arrows. The icon and name are looked up by perk type in a CrewMemberPerkUIConfig.
 */
namespace aldetor.ui {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using aldetor.datatypes;
	using aldetor.game;
	using aldetor.sanitycheck;
	using aldetor.crewmember;
	
	public class CrewMemberPerkUI : MonoBehaviour, ISanityCheck {
		public enum IndicatorState {
			None = 0,
			Up   = 1,
			Down = 2
		}
		
		
		[SerializeField, NotNull] private Image	icon;
		[SerializeField, NotNull] private Text	value;
		[SerializeField]		  private Text  nameLable;
		[SerializeField]		  private GameObject downArrow;
		[SerializeField]		  private GameObject upArrow;
		
		[SerializeField, NotNull] private CrewMemberPerkUIConfig uiLookup;


		private CrewMemberPerkTypes perkType;
		public CrewMemberPerkTypes PerkType {
			get {
				return perkType;
			}
		}

		/// <summary>
		/// Both arrows are optional, and None hides whichever ones exist.
		/// </summary>
		public void SetIndicator(IndicatorState _state) {
			if (downArrow != null) {
				downArrow.SetActive(_state == IndicatorState.Down);
			}
			if (upArrow != null) {
				upArrow.SetActive(_state == IndicatorState.Up);
			}
		}
		
		/// <summary>
		/// An unknown type clears the icon and the name.
		/// </summary>
		public void SetPerk(CrewMemberPerkTypes _type, float _val) {
			perkType = _type;
			
			var info = uiLookup.GetPerkUI(_type);
			if (info != null) {
				icon.sprite = info.Icon;
				if (nameLable != null) {
					nameLable.text = info.Name;
				}
			} else {
				icon.sprite = null;
				if (nameLable != null) {
					nameLable.text = string.Empty;
				}
			}

			string sign = string.Empty;
			if (_val >= 0) {
				sign = "+";
			}

			// A zero value shows a dash placeholder instead of "+0". Other values are formatted as
			// in formatValueString, so Income 0.25 shows "+25%".
			if (_val == 0) {
				value.text= "- - -";
			} else if (_type.isPercentage()) {
				value.text = sign + Mathf.Round(_val * 100) + "%";
			} else {
				value.text = sign + Mathf.Round(_val).ToString();
			}
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}
	}

}
