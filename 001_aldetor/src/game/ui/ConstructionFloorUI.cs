/*
 * Pooled panel for a floor under construction that lets the player buy it with credits. Init
 * stores the floor id and tower balancing, and from then on every frame shows the level-1 upgrade
 * cost and enables the claim button only when credits cover it. A claim rechecks credits and
 * applies a research transaction that records the cost and remaining credits. It then deducts the
 * credits, applies a claim transaction, notifies the tower event bus with a research message and
 * then a claim message, and logs a tracking event. OnPooledInit attaches the button listener and
 * OnPooledRelease removes it.
 */
using aldetor.datatypes;
using aldetor.game;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.tracking;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
using UnityEngine.Events;
namespace aldetor.game.ui {
  public class ConstructionFloorUI : Poolable, ISanityCheck {

    [Header ("UI")]
    [SerializeField]
    [NotNull]
    private StatefulButton ClaimButton;
    [SerializeField]
    private LocalizableText CostLabel;

    [Header ("Layers")]
    [SerializeField]
    [NotNull]
    private ScreenAllignedUI uiLayer;

    private int floorId;
    public int FloorId {
      get {
        return floorId;
      }
    }
    /// <summary>
    /// Stays null until Init runs, and updateUI dereferences it, so Init has to run before the
    /// first Update.
    /// </summary>
    private aldetor.balancing.TowerBalancing balancing;

    public ConstructionFloorUI () { }

    public void Init (int _floorId, aldetor.balancing.TowerBalancing _balancing) {
      floorId = _floorId;
      balancing = _balancing;

      ClaimButton.SetButtonId (floorId.ToString ());
      updateUI ();
    }

    public void AllignUI () {
      uiLayer.Allign ();
    }

    private void updateUI () {

      var floor = TransactionDBManager.Instance.Towers.GetTower (balancing.Id).GetFloor (floorId);

      var floorBalancing = balancing.GetFloor(floorId);

      // The cost label is optional, and when it is absent the button state and id are not
      // refreshed either.
      if (CostLabel != null) {
        var cost  = floorBalancing.GetUpgradeCost(1);
        CostLabel.SetText (NumberFormatUtil.DoubleToFormatedString (cost, false));
        // With a cost of 500, the button is enabled at 500 credits and disabled at 499.
        ClaimButton.SetState (cost <= CurrencyManager.Instance.Credits);
        ClaimButton.SetButtonId(floorId.ToString());
      }

    }

    private void Update () {
      updateUI ();
    }

    public override void OnPooledInit () {
      uiLayer.Allign ();
      ClaimButton.onClick.AddListener (onClaimButton);
    }

    public override void OnPooledRelease () {
      ClaimButton.onClick.RemoveAllListeners ();
    }

    private void onClaimButton () {
      var floorBalancing = balancing.GetFloor(floorId);

      var cost = floorBalancing.GetUpgradeCost(1);
      // Credits are checked again at click time, so with 400 credits and a cost of 500 the click
      // writes no transaction and sends no message.
      if (CurrencyManager.Instance.Credits < cost) {
        return;
      }

      System.DateTime now = System.DateTime.UtcNow;
      // the research message moves this construction floor up to the next floor id
      int claimedFloorId = floorId;

      // This is worked out before ReduceCredits so the transaction records the balance after
      // payment, for example 1200 credits and a cost of 500 record 700.
      double remainingCredits = CurrencyManager.Instance.Credits - cost;

      // The research transaction takes the floor's MaxResearchLevel and is applied before the
      // credits are deducted and before the claim transaction.
      var researchTransaction = new ResearchFloorTransaction (balancing.Id, floorId, floorBalancing.MaxResearchLevel);
      researchTransaction.SetCost (cost, remainingCredits, now);
      TransactionDBManager.Instance.ApplyTransaction (researchTransaction);

      CurrencyManager.Instance.ReduceCredits (cost);

      var transaction = new ClaimFloorTransaction (balancing.Id, floorId);
      TransactionDBManager.Instance.ApplyTransaction (transaction);

      var researchMessage = new FloorResearchMessage ();
      researchMessage.towerId = balancing.Id;
      researchMessage.floorId = floorId;

      // Without a TowerContext both messages are skipped, but the transactions and the credit
      // deduction have already taken effect.
      if (TowerContext.Instance != null) {
        TowerContext.Instance.EventBus.Notify (researchMessage);
      }

      var message = new FloorClaimMessage ();
      message.towerId = balancing.Id;
      message.floorId = claimedFloorId;

      if (TowerContext.Instance != null) {
        TowerContext.Instance.EventBus.Notify (message);
      }

      // The event name joins the tower id and claimed floor id, for example
      // claim_floor_<towerId>_3.
      FBManager.Instance.TrackEvent ("claim_floor_" + balancing.Id + "_" + claimedFloorId);
    }

    /// <summary>
    /// The check covers the serialized fields, including the NotNull-marked button and layer.
    /// </summary>
    public bool DoSanityCheck (ISanityCheckLogger _log) {
      return SanityCheckUtil.checkAttributes (this, _log);
    }
  }
}
