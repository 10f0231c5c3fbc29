/*
 * Groups the ship entries of one floor and drives them together. Each entry's position in the
 * serialized list is its ship index, and SetBalancing passes that index on and refreshes every
 * entry. Crew and buy clicks from the entries are forwarded as this object's own events while it
 * is shown.
 */
using System;
using System.Collections.Generic;
using aldetor.balancing;
using aldetor.objectpool;
using aldetor.transactions.db;
using UnityEngine;

namespace aldetor.ui {
public class FloorUpgradeShipsUI : Poolable, ISubUI {
    private TowerBalancing balancing;

    private int floorId;

    public event Action<int, int> CrewClicked;
    public event Action<int> BuyShipClicked;

    public void SetBalancing(TowerBalancing _balancing, int _floorId) {
        balancing = _balancing;
        floorId = _floorId;
        // Refreshes right away, so the entries pick up the new floor without a separate call.
        UpdateUI();
    }

    public void UpdateUI() {
        var towerDB = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
        var floorDB = towerDB.GetFloor(floorId);
        // The list index becomes the ship index, for example entry 0 shows ship 0; each entry's
        // SetBalancing also reloads its sprites.
        for (var i = 0; i < shipUi.Count; i++) {
            shipUi[i].SetBalancing(balancing, floorId, i);
            shipUi[i].UpdateUI();
        }
    }

    /// <summary>
    /// The pool hooks reset nothing, so balancing and floorId keep their old values on reuse until
    /// SetBalancing is called again.
    /// </summary>
    public override void OnPooledInit() {
    }

    public override void OnPooledRelease() {
    }

    /// <summary>
    /// Order in the inspector decides which ship each entry shows.
    /// </summary>
    [SerializeField] private List<FloorUpgradeShipEntryUI> shipUi = new List<FloorUpgradeShipEntryUI>();

    private void onCrewClicked(int _shipIdx, int _crewIdx) {
        if (CrewClicked != null)
            CrewClicked(_shipIdx, _crewIdx);
    }

    private void onBuyShipClicked(int _shipIdx) {
        if (BuyShipClicked != null)
            BuyShipClicked(_shipIdx);
    }

    public void OnShow() {
        for (var i = 0; i < shipUi.Count; i++) {
            shipUi[i].OnShow();
            // Subscriptions are paired with the removals in OnHide, so handlers do not pile up
            // across show and hide cycles.
            shipUi[i].CrewClicked += onCrewClicked;
            shipUi[i].BuyShipClicked += onBuyShipClicked;
        }
    }

    public void OnHide() {
        for (var i = 0; i < shipUi.Count; i++) {
            shipUi[i].CrewClicked -= onCrewClicked;
            shipUi[i].BuyShipClicked -= onBuyShipClicked;
            shipUi[i].OnHide();
        }
    }
}
}
