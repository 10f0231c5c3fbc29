/*
 * Pooled dock marker that owns at most one FlyingShipUI taken from the object pool. SetBalancing
 * stores the tower, floor and dock ids, and SetShip hands them to the ship, so SetBalancing must
 * come first. SetShip also needs the RectTransform that Awake caches, because it places the ship
 * on the given layer at the dock's position. Holo mode, progress and UI refresh are passed on to
 * the ship when one exists, and a click on the ship is raised again as this dock's Clicked event.
 * Release unhooks the ship and returns it to the pool.
 */
using System;
using aldetor.balancing;
using aldetor.objectpool;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.ui;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;
namespace aldetor.game.ui {
  public class FloorDockUI : Poolable {
    private static aldetor.logging.Logger log = aldetor.logging.LogManager.Instance.GetLogger(typeof(FloorDockUI));
    public event Action<FloorDockUI> Clicked;

    private RectTransform rectTransform;
    public RectTransform RectTransform {
      get {
        return rectTransform;
      }
    }

    private FlyingShipUI shipUI;
    private TowerBalancing balancing;

    /// <summary>
    /// Kept here so a ship attached later by SetShip starts in the same mode.
    /// </summary>
    private bool holoMode = true;

    public void SetHoloMode (bool _val) {
      holoMode = _val;
      if (shipUI != null) {
        shipUI.SetHoloMode (_val);
      }
    }

    /// <summary>
    /// Both ids are -1 until SetBalancing sets them.
    /// </summary>
    private int floorId = -1;
    private int dockId = -1;
    public int DockId {
      get {
        return dockId;
      }
    }
    public FloorDockUI () { }

    public void SetBalancing (TowerBalancing _balancing, int _floorId, int _dockId) {
      balancing = _balancing;
      floorId = _floorId;
      dockId = _dockId;
    }

    public float Progress {
      get {
        if (shipUI != null) {
          return shipUI.Progress;
        }
        // Without a ship the reported progress is 0.
        return 0f;
      }
    }

    public void SetProgress (float _progress) {
      if (shipUI != null) {
        shipUI.SetProgress (_progress);
      }
    }

    private void Awake () {
      rectTransform = GetComponent<RectTransform> ();
      if (rectTransform == null) {
        log.Err ("Object has no RectTransform assigned!");
      }
    }

    public void SetShip (RectTransform _layer, FlyingShipUI _prefab) {
      var ship = PooledObjectManager.Instance.GetObject (_prefab);
      shipUI = ship.GetComponent<FlyingShipUI> ();
      shipUI.SetHoloMode(holoMode);
      // Subscribed here and unsubscribed in OnPooledRelease, so the dock only hears clicks from
      // its current ship.
      shipUI.Clicked += onShipClicked;
      shipUI.RectTransform.SetParent (_layer, false);
      shipUI.RectTransform.anchoredPosition = UiUtil.ConvertParents (_layer, rectTransform.position);

      shipUI.SetBalancing (balancing, floorId, dockId);
      shipUI.StartAnim ();
    }

    public override void OnPooledInit () {}

    /// <summary>
    /// Unhooking before returning the ship to the pool means a reused ship no longer calls back
    /// into this dock.
    /// </summary>
    public override void OnPooledRelease () {
      if (shipUI != null) {
        shipUI.Clicked -= onShipClicked;
        PooledObjectManager.Instance.ReleaseObject (shipUI);
        shipUI = null;
      }
    }

    public void UpdateUI () {
      if (shipUI != null) {
        shipUI.UpdateUI ();
      }
    }

    /// <summary>
    /// Listeners receive the dock rather than the ship, so they can read DockId.
    /// </summary>
    private void onShipClicked (FlyingShipUI _obj) {
      if(Clicked != null) {
        Clicked(this);
      }
    }
  }
}
