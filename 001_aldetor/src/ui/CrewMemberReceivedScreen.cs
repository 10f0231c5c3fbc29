/*
 * Screen that presents two hire candidates, A and B, and reports which one the player accepts. The
 * state moves from Rolling to SelectOne when the roll animation ends, and in SelectOne only A can
 * be accepted. Reroll, enabled while a rewarded ad is available, plays an ad; if the ad is
 * watched, the state moves to Rerolling and then SelectTwo, where either candidate can be
 * accepted. The Result carries the choice and whether an ad was watched, and goes to the caller's
 * closed callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.datatypes;
using aldetor.balancing;
using aldetor.ads;
using aldetor.util;
using aldetor.sanitycheck;

namespace aldetor.ui { 
	public class CrewMemberReceivedScreen : IAnimatedScreen, ISanityCheck {
		public class Result {
			public bool AdWatched;
			public bool SelectedA;
		}
		public class Config : TypedScreenConfig<Result> {
			public TowerBalancing balancing;
			public TowersTowerCrewMember characterA;
			public TowersTowerCrewMember characterB;
		}

		public enum State {
			None	 = 0,
			
			Rolling	 = 1,
			SelectOne = 2,
			Rerolling = 3,
			SelectTwo = 4,

			WatchingAd = 5
		}
		
		[Header("UI")]
		[SerializeField, NotNull] private Button		ClickCatcher;
		[SerializeField, NotNull] private StatefulButton		Reroll;
		[SerializeField, NotNull] private StatefulButton		AcceptA;
		[SerializeField, NotNull] private Text			AcceptAName;
		[SerializeField, NotNull] private StatefulButton		AcceptB;
		[SerializeField, NotNull] private Text			AcceptBName;
		
		[SerializeField, NotNull] private CrewMemberRollUI rollUI;

		private Config config;
		private State  state;
		/// <summary>
		/// Set from the ad callback and reset by Init, so a reused screen starts without a watched
		/// ad.
		/// </summary>
		private bool   adWatched;
		
		
		public override void Init(object _data) {
			config = _data as Config;
			adWatched = false;
		}

		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				if (config != null) {
					AcceptAName.text = config.characterA.Name;
					AcceptBName.text = config.characterB.Name;
					
					rollUI.SetBalancing(config.balancing);
					rollUI.OnShow();

					rollUI.SetCharacterA(config.characterA);
					rollUI.SetCharacterB(config.characterB);
					
					state = State.Rolling;
					rollUI.StartRollAnimation();
				}
				
				BackButtonStack.Instance.AddCallback(onBackButton);

				ClickCatcher.onClick.AddListener(onClickCatcher);
				Reroll.Clicked += onReroll;
				AcceptA.Clicked += onAcceptA;
				AcceptB.Clicked += onAcceptB;

				updateButtons();
			}
		}
		
		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				BackButtonStack.Instance.RemoveCallback(onBackButton);

				ClickCatcher.onClick.RemoveAllListeners();
				Reroll.Clicked -= onReroll;
				AcceptA.Clicked -= onAcceptA;
				AcceptB.Clicked -= onAcceptB;
			}
		}


		/// <summary>
		/// Ignored outside SelectOne. WatchingAd blocks accepting and further rerolls until the ad
		/// callback returns, and a skipped ad returns the state to SelectOne.
		/// </summary>
		private void onReroll(StatefulButton _obj) {
			if (state == State.SelectOne) {
				state = State.WatchingAd;
				IronSrcRewardedAdManager.Instance.ShowReardedAd((bool _watched) => { 
					adWatched = _watched;
					if (_watched) {
						state = State.Rerolling;
						rollUI.StartRerollAnimation();
					} else {
						state = State.SelectOne;
					}
				});
			}
		}

		private void onAcceptA(StatefulButton _btn) {
			if (state == State.SelectOne || state == State.SelectTwo) {
				var result = new Result();
				result.AdWatched = adWatched;
				result.SelectedA = true;
				if (config != null) {
					config.CallClosedCallback(result);
				}
			}
		}

		private void onAcceptB(StatefulButton _btn) {
			// B can be accepted only after a successful reroll has finished.
			if (state == State.SelectTwo) {
				var result = new Result();
				result.AdWatched = adWatched;
				result.SelectedA = false;
				if (config != null) {
					config.CallClosedCallback(result);
				}
			}
		}


		/// <summary>
		/// Tapping the background or pressing back skips a running animation to its end. Update
		/// then finds IsPlaying false and advances the state.
		/// </summary>
		private void onClickCatcher() {
			if (state == State.Rolling) {
				rollUI.StopCurrentAnimation();
			}
			
			if (state == State.Rerolling) {
				rollUI.StopCurrentAnimation();
			}
		}

		private void onBackButton() {
			onClickCatcher();
		}

		private void updateButtons() {
			if (state == State.SelectOne) {
				if (IronSrcRewardedAdManager.Instance.RewardedAdAvailable) {
					Reroll.SetState(true);	
				} else {
					Reroll.SetState(false);	
				}
			} else {
				Reroll.SetState(false);
			}
		}
		
		/// <summary>
		/// Polling drives the state machine each frame. The buttons are refreshed here too, so
		/// Reroll follows ad availability as it changes.
		/// </summary>
		private void Update() {
			checkFading();
			updateButtons();
			if (state == State.Rolling) {
				if (!rollUI.IsPlaying) {
					state = State.SelectOne;
				}
			}
			if (state == State.Rerolling) {
				if (!rollUI.IsPlaying) {
					state = State.SelectTwo;
				}
			}
		}

		public bool DoSanityCheck(ISanityCheckLogger _log) {
			return SanityCheckUtil.checkAttributes(this, _log);
		}
	}

}
