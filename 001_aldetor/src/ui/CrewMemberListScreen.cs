/*
 * Screen for managing the crew member in one seat of a tower; the seat is given by the floor, ship
 * and crew index in its Config. It shows the seat's current occupant and a selected candidate
 * picked from the tower's unassigned crew, with indicators comparing their perks. The unassigned
 * crew is listed as entries taken from an object pool. Assigning and resigning are applied as
 * transactions to TransactionDBManager, after which the panels and list are rebuilt from the
 * stored tower and a FloorUpgradeMessage is posted. Hiring pushes a CrewMemberReceivedScreen with
 * two generated candidates and finishes inside that screen's close callback.
 */
namespace aldetor.ui { 
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using aldetor.transactions;
	using aldetor.transactions.db;
	using aldetor.balancing;
	using aldetor.datatypes;
	using aldetor.ads;
	using aldetor.util;
	using aldetor.game;
	using aldetor.sanitycheck;
	using aldetor.objectpool;
	using aldetor.crewmember;

	public class CrewMemberListScreen : IAnimatedScreen, ISanityCheck {
		/// <summary>
		/// Passed to Init. balancing.Id picks the tower, and floorId, shipIdx and crewIdx pick the
		/// seat that assign and resign act on.
		/// </summary>
		[Serializable]
		public class Config : ScreenConfig {
			public TowerBalancing balancing;
			public int floorId;
			public int shipIdx;
			public int crewIdx;
		}

		[Header("UI")]
		[SerializeField,NotNull] private SimpleButton ClickCatcher;
		[SerializeField,NotNull] private LocalizableText CrewCount;

		[SerializeField,NotNull] private StatefulButton InfoButton;
		[SerializeField,NotNull] private string InfoLink;
		[SerializeField,NotNull] private StatefulButton CloseButton;
		[SerializeField,NotNull] private NewCrewMemberEntryUI NewCrewMemberUI;

		[Header("Detail")]
		[SerializeField,NotNull] private CrewMemberDetailUI AssignedCrew;
		[SerializeField,NotNull] private CrewMemberDetailUI SelectedCrew;
		
		[Header("List")]
		[SerializeField,NotNull] private GameObject EmptyListUI;
		[SerializeField,NotNull] private RectTransform Content;
		[SerializeField,NotNull] private CrewMemberListEntryUI CrewMemberPrefab;

		[Header("Screens")]
		[SerializeField,NotNull] private IScreen crewMemberReceivedScreen;

		private Config config;

		/// <summary>
		/// Entries currently taken from the pool. cleanupCrew unsubscribes and releases each one
		/// before the list is rebuilt or the screen is hidden for the last time.
		/// </summary>
		private List<CrewMemberListEntryUI> crewUI = new List<CrewMemberListEntryUI>();
		/// <summary>
		/// Id of the candidate shown in the SelectedCrew panel, where null means no selection. It
		/// survives list rebuilds, so the matching new entry is highlighted again.
		/// </summary>
		private string              selectedCrewMemberId;

		public override void Init(object _data) {
			config = _data as Config;
		}

		/// <summary>
		/// Handlers are attached only on the first show and detached in OnHide on the last hide, so
		/// repeated show and hide cycles do not stack subscriptions.
		/// </summary>
		public override void OnShow(bool _firstTime) {
			if (_firstTime) {
				BackButtonStack.Instance.AddCallback(onBackButton);

				ClickCatcher.Clicked += onClickCatcher;

				CloseButton.Clicked += onCloseButton;

				InfoButton.Clicked += onInfoButton;
				
				// Balancing is handed to both panels before they are emptied and shown.
				if (config != null) {
					AssignedCrew.SetBalancing(config.balancing);
					SelectedCrew.SetBalancing(config.balancing);
				}

				AssignedCrew.SetEmpty();
				AssignedCrew.Clicked += onCrewResign;
				AssignedCrew.OnShow();

				SelectedCrew.SetEmpty();
				SelectedCrew.Clicked += onCrewAssign;
				SelectedCrew.OnShow();
				
				NewCrewMemberUI.OnShow();
				NewCrewMemberUI.HireClicked += onHireNewCrewMember;

				updateList();
			}
		}
		
		public override void OnHide(bool _lastTime) {
			if (_lastTime) {
				BackButtonStack.Instance.RemoveCallback(onBackButton);

				ClickCatcher.Clicked -= onClickCatcher;

				CloseButton.Clicked -= onCloseButton;
				
				InfoButton.Clicked -= onInfoButton;
				
				AssignedCrew.OnHide();
				SelectedCrew.Clicked -= onCrewAssign;
				SelectedCrew.OnHide();
				
				NewCrewMemberUI.HireClicked -= onHireNewCrewMember;
				NewCrewMemberUI.OnHide();

				cleanupCrew();
			}
		}
		
		private void onInfoButton(StatefulButton _obj) {
			Application.OpenURL(InfoLink);
		}


		/// <summary>
		/// The transaction is applied first so that the panels and list read the tower with the
		/// seat already vacated.
		/// </summary>
		private void onCrewResign() {
			var resignTransaction = new ResignCrewMemberTransaction(config.balancing.Id, config.floorId,
				config.shipIdx, config.crewIdx);
			TransactionDBManager.Instance.ApplyTransaction(resignTransaction);
			updateDetailUI();
			updateList();
			notifyCrewChange();
		}

		/// <summary>
		/// Puts the selected candidate into the seat. Clearing the selection afterwards makes the
		/// SelectedCrew panel empty on refresh.
		/// </summary>
		private void onCrewAssign() {
			var assignTransaction = new AssignCrewMemberTransaction(config.balancing.Id, config.floorId, config.shipIdx,
				config.crewIdx, selectedCrewMemberId);
			TransactionDBManager.Instance.ApplyTransaction(assignTransaction);
			selectedCrewMemberId = null;
			updateDetailUI();
			updateList();
			
			notifyCrewChange();
		}

		private void notifyCrewChange() {
			var info = new FloorUpgradeMessage();
			info.towerId = config.balancing.Id;
			info.floorId = config.floorId;
			// The message is skipped when no TowerContext instance exists.
			if (TowerContext.Instance != null) {
				TowerContext.Instance.EventBus.Notify(info);
			}

		}

		/// <summary>
		/// Rebuilds both panels from the stored tower. With an empty seat, each candidate perk
		/// shows its own value. With both members present, a shared perk shows the difference, and
		/// a perk only the occupant has is listed as removed. Example: occupant Income 0.10 and
		/// candidate Income 0.25 give an indicator of 0.15.
		/// </summary>
		private void updateDetailUI() {
			if (config != null) {
				var tower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
				TowersTowerCrewMember assignedCrew    = null;
				TowersTowerCrewMember selectedCrewMember = null;
				
				// Assigned Crew
				var assignedCrewMemberId = tower.GetFloor(config.floorId).GetAssignedCrewMember(config.shipIdx, config.crewIdx);
				if (assignedCrewMemberId != null) {
					assignedCrew = tower.Crew.GetById(assignedCrewMemberId);
				}
				if (assignedCrew == null) {
					AssignedCrew.SetEmpty();
				} else {
					AssignedCrew.ClearStats();
					AssignedCrew.SetCrewMember(assignedCrew);
				}
				
				// Selected Crew Member
				if (selectedCrewMemberId != null) {
					selectedCrewMember = tower.Crew.GetById(selectedCrewMemberId);
				}
				if (selectedCrewMember == null) {
					SelectedCrew.SetEmpty();
				} else {
					SelectedCrew.ClearStats();
					SelectedCrew.SetCrewMember(selectedCrewMember);
				}

				if (assignedCrew == null && selectedCrewMember != null) {
					var perks = selectedCrewMember.Perks;
					for (int i = 0; i < perks.Count; i++) {
						var perk = perks[i];
						float val = perk.Value;
						// A negative perk type has its sign flipped, so a Duration value of 0.2 is
						// passed as -0.2.
						if (perk.Type.isNegative()) {
							val *= -1;
						}
						SelectedCrew.SetPerkIndicator(perk.Type, val);
					}
				}

				if (assignedCrew != null && selectedCrewMember != null) {
					var additions = selectedCrewMember.Perks;
					for (int i = 0; i < additions.Count; i++) {
						var perk = additions[i];
						if (assignedCrew.HasPerk(perk.Type)) {
							// Example: occupant Duration 0.30 and candidate Duration 0.10 give
							// 0.10 - 0.30 = -0.20, which is flipped to +0.20.
							float val = perk.Value - assignedCrew.GetPerkValue(perk.Type);
							if (perk.Type.isNegative()) {
								val *= -1;
							}
							SelectedCrew.SetPerkIndicator(perk.Type, val);
						} else {
							float val = perk.Value;
							if (perk.Type.isNegative()) {
								val *= -1;
							}
							SelectedCrew.SetPerkIndicator(perk.Type, val);
						}
					}
					
					// Perks the occupant has but the candidate lacks would be lost on swapping, so
					// they are marked as removed.
					var removals = assignedCrew.Perks;
					for (int i = 0; i < removals.Count; i++) {
						var perk = removals[i];
						if (!selectedCrewMember.HasPerk(perk.Type)) {
							SelectedCrew.AddRemovedPerk(perk.Type);
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the crew count, the panels and the hire price, then rebuilds the list from
		/// scratch. The price is the cost for member number Count + 1, which is the same amount
		/// onHireNewCrewMember checks and charges.
		/// </summary>
		private void updateList() {
			var tower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
			CrewCount.SetText(tower.Crew.Count);
			
			updateDetailUI();
			
			if (config != null) { 
				double crewUpgradeCost = config.balancing.CrewMember.GetCost(tower.Crew.Count + 1);
				NewCrewMemberUI.SetPrice(crewUpgradeCost);

				

				cleanupCrew();
				
				var unassignedCrew = tower.GetUnassignedCrewMembers();
				// The empty-list placeholder is shown only when no unassigned members exist.
				EmptyListUI.SetActive(unassignedCrew.Count == 0);
				for (int i = 0; i < unassignedCrew.Count; i++) {
					var obj = PooledObjectManager.Instance.GetObject(CrewMemberPrefab);
					obj.transform.SetParent(Content, false);
					var crewUI = obj.GetComponent<CrewMemberListEntryUI>();

					// The second argument is the entry's position in crewUI, and onCrewClicked
					// indexes crewUI with the int it receives.
					crewUI.SetCrewIdx(0, i);
					crewUI.SetBalancing(config.balancing);
					crewUI.SetCrewMember(unassignedCrew[i]);
					crewUI.SetHighlight(crewUI.CrewMemberId == selectedCrewMemberId);
					crewUI.Clicked += onCrewClicked;
					crewUI.OnShow();

					this.crewUI.Add(crewUI);
				}
			}
		}

		private void cleanupCrew() {
			for (int i = 0; i < crewUI.Count; i++) {
				crewUI[i].Clicked -= onCrewClicked;
				crewUI[i].OnHide();

				PooledObjectManager.Instance.ReleaseObject(crewUI[i]);
			}
			crewUI.Clear();
		}

		/// <summary>
		/// An out-of-range index leaves the selection unchanged but still refreshes the highlights
		/// and the panels.
		/// </summary>
		private void onCrewClicked(int _idx) {
			if (_idx >= 0 && _idx < crewUI.Count) {
				selectedCrewMemberId = crewUI[_idx].CrewMemberId;
			}
			for (int i = 0; i < crewUI.Count; i++) {
				crewUI[i].SetHighlight(crewUI[i].CrewMemberId == selectedCrewMemberId);
			}
			
			updateDetailUI();
		}

		/// <summary>
		/// Does the same as a click but selects by id. It is used after hiring to select the new
		/// member.
		/// </summary>
		private void selectCrewMember(string _id) {
			selectedCrewMemberId = _id;
			for (int i = 0; i < crewUI.Count; i++) {
				crewUI[i].SetHighlight(crewUI[i].CrewMemberId == selectedCrewMemberId);
			}
			
			updateDetailUI();
		}


		/// <summary>
		/// Builds an unsaved candidate with random perks and tier, a random character, and a name
		/// drawn for that character's species and gender. The hire cost is stored on it.
		/// </summary>
		private TowersTowerCrewMember genrateCrewMember(double _upgradeCost) {

			int tier;
			var perks = config.balancing.CrewMember.GenerateRandomPerks(out tier);
			var character = config.balancing.CrewMember.GetRandomCharacter();
			string name = config.balancing.CrewMember.GenerateRandomName(character.Species, character.Gender);
			
			return new TowersTowerCrewMember(name, character.Id, tier, _upgradeCost, perks);
		}

		/// <summary>
		/// Returns true for a higher tier, or for an equal tier with a perk sort value at least as
		/// high, so ties count as better.
		/// </summary>
		private bool isBetter(TowersTowerCrewMember _a, TowersTowerCrewMember _b) {
			if (_a.Tier > _b.Tier) {
				return true;
			} else if (_a.Tier < _b.Tier) {
				return false;
			}

			if (_a.GetPerkSortValue() >= _b.GetPerkSortValue()) {
				return true;
			}

			return false;
		}


		/// <summary>
		/// Proceeds only when credits cover GetCost(Count + 1); for example, with 3 crew members
		/// the cost of the fourth is checked.
		/// </summary>
		private void onHireNewCrewMember() {
			if (config != null) {
				var tower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
				int idx = tower.Crew.Count;
				
				double upgradeCost = config.balancing.CrewMember.GetCost(idx + 1);
				if (CurrencyManager.Instance.Credits >= upgradeCost) {
					
					var characterA = this.genrateCrewMember(upgradeCost);
					var characterB = this.genrateCrewMember(upgradeCost);

					// After this swap, B is the candidate isBetter ranks at least as high. The 20%
					// swap below can reverse that, and the received screen lets the player accept
					// B only after a reroll.
					if (this.isBetter(characterA, characterB)) {
						var tmp = characterA;
						characterA = characterB;
						characterB = tmp;
					}
					if (UnityEngine.Random.value < 0.2f) {
						var tmp = characterA;
						characterA = characterB;
						characterB = tmp;
					}
					
					
					// The timestamp and resulting balance are taken when the screen opens and
					// written into the transaction when the choice is made.
					DateTime now = DateTime.UtcNow;
					double newBalance = CurrencyManager.Instance.Credits - upgradeCost;
					var conf = new CrewMemberReceivedScreen.Config();
					conf.balancing = config.balancing;
					conf.characterA = characterA;
					conf.characterB = characterB;
					// Records the chosen candidate via a transaction, deducts the credits, pops
					// the screen and rebuilds the list.
					conf.ClosedCallback = (CrewMemberReceivedScreen.Result _result) => {
						AddCrewMemberTransaction_v2 transaction = null;
						if (_result.SelectedA) {
							this.selectCrewMember(characterA.Id);
							transaction = new AddCrewMemberTransaction_v2(config.balancing.Id, _result.AdWatched, characterA);
						} else {
							this.selectCrewMember(characterB.Id);
							transaction = new AddCrewMemberTransaction_v2(config.balancing.Id, _result.AdWatched, characterB);
						}
						transaction.SetCreditsBalance(newBalance, now);
						TransactionDBManager.Instance.ApplyTransaction(transaction);
						CurrencyManager.Instance.ReduceCredits(upgradeCost);
						
						ScreenController.PopScreen();

						updateList();
						
						
						var workingTower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
						TowersTowerCrewMember assignedCrew    = null;
						var assignedCrewMemberId = workingTower.GetFloor(config.floorId).GetAssignedCrewMember(config.shipIdx, config.crewIdx);
						if (assignedCrewMemberId != null) {
							assignedCrew = workingTower.Crew.GetById(assignedCrewMemberId);
						}
						// onCrewAssign reads selectedCrewMemberId, which selectCrewMember set
						// above, so the new hire fills an empty seat right away.
						if (assignedCrew == null) {
							this.onCrewAssign();
						}	
					};
					
					
					ScreenController.PushScreen(crewMemberReceivedScreen, conf);
				}
			}
		}

		private void onCloseButton(StatefulButton _obj) {
			if (config != null) {
				config.CallClosedCallback();
			}
		}
		
		/// <summary>
		/// Tapping outside the screen and pressing back both lead to the same close callback.
		/// </summary>
		private void onClickCatcher(SimpleButton _btn) {
			onCloseButton(null);
		}

		private void onBackButton() {
			onClickCatcher(null);
		}
		
		private void Update() {
			checkFading();
		}

		/// <summary>
		/// Both checks always run, because &amp;= does not short-circuit, so every problem is
		/// logged.
		/// </summary>
		public bool DoSanityCheck(ISanityCheckLogger _log) {
			bool success = true;
			success &= SanityCheckUtil.checkLink(InfoLink, "infoLink", this, _log);
			success &= SanityCheckUtil.checkAttributes(this, _log);
			return success;
		}
	}

}
