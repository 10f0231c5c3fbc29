/*
 * Shows one ship slot of a tower floor, either as a locked view with unlock level, purchase cost
 * and buy button, or as an unlocked view with income, duration and crew slots. SetBalancing must
 * run before OnShow, because OnShow hands the balancing and ship index to the crew entries and
 * UpdateUI reads the tower record by balancing.Id. OnShow takes crewCount crew entries from the
 * object pool and OnHide gives them back. Crew and buy clicks are raised again with shipIdx
 * attached. The buy button's enabled state is recomputed every frame.
 */
using System;
using System.Collections.Generic;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.ships;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui {
public class FloorUpgradeShipEntryUI : MonoBehaviour, ISubUI, ISanityCheck {
    [Header("Locked")]
    [SerializeField] [NotNull] private GameObject locked;
    [SerializeField] [NotNull] private Image lockedShipImage;
    [SerializeField] [NotNull] private LocalizableText unlockLevel;
    [SerializeField] [NotNull] private StatefulButton buyShipButton;
    [SerializeField] [NotNull] private LocalizableText buyShipCost;

    [Header("Unlocked")]
    [SerializeField] [NotNull] private GameObject unlocked;
    [SerializeField] [NotNull] private Image shipUnlockedImage;
    [SerializeField] [NotNull] private LocalizableText incomeLabel;
    [SerializeField] [NotNull] private LocalizableText durationLabel;
    [SerializeField] [NotNull] private GameObject nonPilotUI;

    [Header("Crew Member")]
    [SerializeField] private int crewCount;
    [SerializeField] [NotNull] private RectTransform crewContent;
    [SerializeField] [NotNull] private CrewMemberListEntryUI crewPrefab;

    /// <summary>
    /// Holds the entries currently taken from the pool; OnHide releases and clears them, so a
    /// second OnShow without OnHide would add another full set.
    /// </summary>
    private List<CrewMemberListEntryUI> crewMembers = new List<CrewMemberListEntryUI>();

    private TowerBalancing balancing;

    private int          floorId;
    private int          shipIdx;
    private bool         isLocked;
    public event Action<int, int> CrewClicked;
    public event Action<int> BuyShipClicked;

    /// <summary>
    /// Stores which floor and ship this entry shows; both sprites are set here once from the
    /// floor's ship config rather than on every UpdateUI.
    /// </summary>
    public void SetBalancing(TowerBalancing _balancing, int _floorId, int _shipIdx) {
        balancing = _balancing;
        floorId = _floorId;
        shipIdx = _shipIdx;
        var floor = balancing.GetFloor(floorId);
        shipUnlockedImage.sprite = floor.ShipConfig.Image;
        shipUnlockedImage.SetNativeSize();
        lockedShipImage.sprite = floor.ShipConfig.LockedImage;
        lockedShipImage.SetNativeSize();
    }

    public void OnShow() {
        buyShipButton.Clicked += onBuyShip;
        for (var i = 0; i < crewCount; i++) {
            // SetParent with false keeps the prefab's local layout values under crewContent
            // instead of preserving its world position.
            var crewiGo = PooledObjectManager.Instance.GetObject(crewPrefab);
            crewiGo.transform.SetParent(crewContent, false);
            var crewi = crewiGo.GetComponent<CrewMemberListEntryUI>();
            crewi.SetBalancing(balancing);
            crewi.SetCrewIdx(shipIdx, i);
            // Unsubscribed in OnHide before release, so a pooled entry that is reused elsewhere no
            // longer calls back into this slot.
            crewi.Clicked += onCrewClicked;
            crewi.OnShow();
            crewMembers.Add(crewi);
        }
        // Runs after the entries exist so that each slot is filled from the tower database
        // straight away.
        UpdateUI();
    }

    public void OnHide() {
        buyShipButton.Clicked -= onBuyShip;
        for (var i = 0; i < crewMembers.Count; i++) {
            crewMembers[i].Clicked -= onCrewClicked;
            crewMembers[i].OnHide();
            PooledObjectManager.Instance.ReleaseObject(crewMembers[i]);
        }
        crewMembers.Clear();
    }

    private void onBuyShip(StatefulButton _obj) {
        if (BuyShipClicked != null)
            BuyShipClicked(shipIdx);
    }

    public void UpdateUI() {
        var towerDB = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
        var crew = 0;
        for (var i = 0; i < crewMembers.Count; i++) {
            var crewMemberUI = crewMembers[i];
            TowersTowerCrewMember crewMemberDB = null;
            // An unassigned slot (null id) and an id missing from the tower's crew both end up as
            // an empty slot.
            var crewMemberID = towerDB.GetFloor(floorId).GetAssignedCrewMember(shipIdx, crewMemberUI.CrewIdx);
            if (crewMemberID != null)
                crewMemberDB = towerDB.Crew.GetById(crewMemberID);
            if (crewMemberDB == null) {
                crewMemberUI.SetEmpty();
            } else {
                crewMemberUI.SetCrewMember(crewMemberDB);
                crew++;
            }
        }

        // The panel shows only when no slot has crew; for example, three slots with one member
        // assigned give crew 1, which hides it.
        nonPilotUI.SetActive(crew <= 0);

        // Update Income and Duration
        incomeLabel.SetText(NumberFormatUtil.DoubleToFormatedString(ShipHelper.GetShipIncome(balancing, floorId, shipIdx)));
        durationLabel.SetText(ShipHelper.GetShipDuration(balancing, floorId, shipIdx).ToString("0.0"));
        var floorDB = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId);
        var floorConfig = balancing.GetFloor(floorId);
        unlockLevel.SetText(floorConfig.GetUnlockLevelForShip(shipIdx));
        // The unlock level shows only while the floor is below it: unlock level 10 with floor
        // level 7 shows it, and level 10 hides it.
        unlockLevel.gameObject.SetActive(floorConfig.GetUnlockLevelForShip(shipIdx) > floorDB.Level);
        var buyShipCostValue = floorConfig.GetPurchaseCostForShip(shipIdx);
        buyShipCost.SetText(NumberFormatUtil.DoubleToFormatedString(buyShipCostValue));
        // The locked and unlocked views are exact complements: a ship whose level is reached but
        // that is not yet bought still shows the locked view with its buy button.
        locked.SetActive(floorDB.Level < floorConfig.GetUnlockLevelForShip(shipIdx) || !floorDB.HasBoughtShip(shipIdx));
        unlocked.SetActive(floorDB.Level >= floorConfig.GetUnlockLevelForShip(shipIdx) && floorDB.HasBoughtShip(shipIdx));
        updateButtons();
    }

    private void updateButtons() {
        var floorConfig = balancing.GetFloor(floorId);
        var floorDB = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId);
        var buyShipCostValue = floorConfig.GetPurchaseCostForShip(shipIdx);
        // Enabled when the floor level reaches the ship's unlock level and current credits cover
        // the purchase cost.
        buyShipButton.SetState(floorDB.Level >= floorConfig.GetUnlockLevelForShip(shipIdx) && aldetor.game.CurrencyManager.Instance.Credits >= buyShipCostValue);
    }

    private void onCrewClicked(int _crewIdx) {
        if (CrewClicked != null)
            CrewClicked(shipIdx, _crewIdx);
    }

    /// <summary>
    /// Polled every frame so the buy button follows the current credit balance without needing an
    /// UpdateUI call.
    /// </summary>
    private void Update() {
        updateButtons();
    }

    public bool DoSanityCheck(ISanityCheckLogger _log) {
        return SanityCheckUtil.checkAttributes(this, _log);
    }
}
}
