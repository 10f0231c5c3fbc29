/*
 * Shows two candidates side by side, each with a name, a character figure and up to two perk rows.
 * Roll and reroll clips play on a legacy Animation component. The received screen polls IsPlaying
 * to tell when a clip has ended.
 */
namespace aldetor.ui {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using UnityEngine.Assertions;
	using aldetor.transactions.db;
	using aldetor.datatypes;
	using aldetor.balancing;

	public class CrewMemberRollUI : MonoBehaviour, ISubUI {
		[Header("Character A")]
		[SerializeField, NotNull] private Image			ImageA;
		[SerializeField, NotNull] private Text			NameA;
		[SerializeField, NotNull] private CrewMemberPerkUI Perk1A;
		[SerializeField, NotNull] private CrewMemberPerkUI Perk2A;
		
		[Header("Character B")]
		[SerializeField, NotNull] private Image    		ImageB;
		[SerializeField, NotNull] private Text			NameB;
		[SerializeField, NotNull] private CrewMemberPerkUI Perk1B;
		[SerializeField, NotNull] private CrewMemberPerkUI Perk2B;
		
		[Header("Animations")]
		[SerializeField, NotNull] private Animation		animationComp;
		[SerializeField, NotNull] private AnimationClip	rollAnim;
		[SerializeField, NotNull] private AnimationClip	rerollAnim;
		
		/// <summary>
		/// Needed to turn a CharacterId into a figure. While it is null, SetCharacterA and
		/// SetCharacterB leave the images unchanged.
		/// </summary>
		private TowerBalancing		balancing;
		
		/// <summary>
		/// Holds the clip last started, which StopCurrentAnimation uses. It is null until
		/// StartRollAnimation or StartRerollAnimation has run.
		/// </summary>
		private AnimationClip		currentAnimation;

		public bool IsPlaying {
			get {
				return animationComp.isPlaying;
			}
		}
		
		public void SetBalancing(TowerBalancing _balancing) {
			balancing = _balancing;
		}
		
		public void OnShow() {
			
		}

		public void OnHide() {

		}

		public void StartRollAnimation() {
			currentAnimation = rollAnim;
			animationComp.Play(rollAnim.name);
		}

		public void StartRerollAnimation() {
			currentAnimation = rerollAnim;
			animationComp.Play(rerollAnim.name);
		}

		/// <summary>
		/// Moves the current clip's playback time to its full length so the clip reaches its end.
		/// </summary>
		public void StopCurrentAnimation() {
			animationComp[currentAnimation.name].time = currentAnimation.length;
		}
		
		/// <summary>
		/// Only the first two perks are shown, and a row with no perk to show is hidden. An unknown
		/// character id leaves the previous sprite in place.
		/// </summary>
		public void SetCharacterA(TowersTowerCrewMember _char) {
			NameA.text = _char.Name;
			if (balancing != null) {
				var character = balancing.CrewMember.GetCharacterById(_char.CharacterId);
				if (character != null) {
					ImageA.sprite = character.Figure;
				}
			}
			var perks = _char.Perks;
			if (perks.Count > 0) {
				Perk1A.gameObject.SetActive(true);
				Perk1A.SetPerk(perks[0].Type, perks[0].Value);	
			} else {
				Perk1A.gameObject.SetActive(false);
			}
			
			if (perks.Count > 1) {
				Perk2A.gameObject.SetActive(true);
				Perk2A.SetPerk(perks[1].Type, perks[1].Value);	
			} else {
				Perk2A.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Works the same way as SetCharacterA but fills the B widgets.
		/// </summary>
		public void SetCharacterB(TowersTowerCrewMember _char) {
			NameB.text = _char.Name;
			if (balancing != null) {
				var character = balancing.CrewMember.GetCharacterById(_char.CharacterId);
				if (character != null) {
					ImageB.sprite = character.Figure;
				}
			}
			var perks = _char.Perks;
			if (perks.Count > 0) {
				Perk1B.gameObject.SetActive(true);
				Perk1B.SetPerk(perks[0].Type, perks[0].Value);	
			} else {
				Perk1B.gameObject.SetActive(false);
			}

			if (perks.Count > 1) {
				Perk2B.gameObject.SetActive(true);
				Perk2B.SetPerk(perks[1].Type, perks[1].Value);	
			} else {
				Perk2B.gameObject.SetActive(false);
			}
		}
	}

}
