/*
 * Displays one tower floor: its number, level, progress toward the next unlock, upgrade cost and
 * the ship docks unlocked so far. Level and ownership data come from TransactionDBManager and
 * rules from TowerBalancing; updateUI combines them and then calls updateButton and updateDocks.
 * Buying an upgrade applies a transaction, reduces credits and broadcasts a FloorUpgradeMessage
 * that this and other views react to. Instances are pooled: OnPooledInit subscribes to buttons,
 * credits and the event bus, Init binds the floor, and OnPooledRelease undoes the subscriptions
 * and returns the docks to the pool.
 */
namespace aldetor.game.ui {
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using aldetor.objectpool;
using aldetor.util;
using aldetor.ui;
using aldetor.ui.fx;
using aldetor.sanitycheck;
using aldetor.transactions.db;
using aldetor.transactions;
using aldetor.datatypes;
using aldetor.balancing;
	
public class FloorUI : Poolable, ISanityCheck {

	[Header("UI")]
	[SerializeField, NotNull]
	private Text floorCounter;

	[SerializeField, NotNull]
	private Text levelCounter;

	[SerializeField, NotNull]
	private FloorInfoUI infoUI;

	[SerializeField, NotNull]
	private DetailedProgressBar upgradeProgress;
	
	[SerializeField, NotNull]
	private StatefulButton upgradeButton;
	
	[SerializeField, NotNull]
	private SimpleButton hangarButton;

	[SerializeField, NotNull]
	private LocalizableText upgradeText;
	
	[SerializeField, NotNull]
	private GameObject maxText;
	
	[Header("UI animations")]	
	[SerializeField, NotNull]
	private RectTransform animLayer;
	
	[SerializeField, NotNull]
	private OneTimePoolableAnim upgradeAnim;
	
	[SerializeField, NotNull]
	private OneTimePoolableTextAnim bonusAnim;
	
	[Header("Layers")]
	[SerializeField, NotNull]
	private RectTransform dockLayer;
	
	[SerializeField, NotNull]
	private RectTransform shipLayer;
	
	[SerializeField, NotNull]
	private ScreenAllignedUI uiLayer;
	
	[Header("Prefabs")]
	[SerializeField, NotNull]
	private FloorDockUI dockPrefab;

	[Header("Docks")]
	[SerializeField]
	private Vector2List dockPositions = new Vector2List();

	/// <summary>
	/// Set by Init; every refresh reads the tower id, the floor rules and the max level from it.
	/// </summary>
	TowerBalancing balancing;
	int floorId;
	/// <summary>
	/// Docks created so far, in ascending dock id order; only grown by updateDocks and emptied by
	/// cleanupDocks.
	/// </summary>
	List<FloorDockUI> dockObjects = new List<FloorDockUI>();

	/// <summary>
	/// Prefab handed to every dock so that each one shows this floor's ship type.
	/// </summary>
	FlyingShipUI shipPrefab;

	/// <summary>
	/// Number of configured dock positions, which bounds the dock ids addDock can place.
	/// </summary>
	public int DockCount {
		get {
			return dockPositions.Count;
		}
	}

	public int FloorId {
		get {
			return floorId;
		}
	}

    /// <summary>
    /// Hooks events only; floor data is bound later by Init. The upgrade button starts disabled
    /// until updateButton checks credits.
    /// </summary>
    public override void OnPooledInit()
    {
        upgradeButton.Clicked += onButton;
		upgradeButton.SetState(false);
		
		hangarButton.Clicked += onHangar;
		
		uiLayer.Allign();

		// Re-evaluates affordability whenever the credit balance changes.
		CurrencyManager.Instance.CreditsChanged += updateButton;

		if(TowerContext.Instance != null) {
			TowerContext.Instance.EventBus.AddListener<FloorUpgradeMessage>(onFloorUpgrade);
		}
    }

	/// <summary>
	/// One value per created dock, in list order, so a saved array lines up with the docks on
	/// restore.
	/// </summary>
	public float[] GetShipProgress()
	{
		float[] ret = new float[dockObjects.Count];
		for(int i = 0; i < dockObjects.Count; i++) {
			ret[i] = dockObjects[i].Progress;
		}
		return ret;
	}

	/// <summary>
	/// Restores dock progress by position. Docks beyond the saved array restart at 0, so with three
	/// docks and two saved values the third gets 0.0. Extra saved values are ignored.
	/// </summary>
	public void SetShipProgress(TowersTowerFloorSuspendState _state)
	{
		float[] progress = _state.GetProgress();
		for(int i = 0; i < dockObjects.Count; i++) {
			if(i < progress.Length) {
				dockObjects[i].SetProgress(progress[i]);
			} else {
				dockObjects[i].SetProgress(0.0f);
			}
		}
	}
	
    /// <summary>
    /// Reverses every OnPooledInit subscription and returns the docks to the pool, so a reused
    /// instance starts without stale handlers or docks.
    /// </summary>
    public override void OnPooledRelease()
    {
        upgradeButton.Clicked -= onButton;
		hangarButton.Clicked -= onHangar;
		
		cleanupDocks();

		CurrencyManager.Instance.CreditsChanged -= updateButton;

		if(TowerContext.Instance != null) {
			TowerContext.Instance.EventBus.RemoveListener(onFloorUpgrade);
		}
    }

	/// <summary>
	/// All floors share the bus, so only a message matching both this tower id and this floor id
	/// triggers a refresh.
	/// </summary>
	void onFloorUpgrade(object _obj)
	{
		FloorUpgradeMessage msg = _obj as FloorUpgradeMessage;
		if(msg != null) {
			if(balancing.Id == msg.towerId && floorId == msg.floorId) {
				updateUI();
			}
		}
	}
	
	/// <summary>
	/// Binds the floor and caches its ship prefab, then refreshes; the layer is realigned after the
	/// content changes.
	/// </summary>
	public void Init(int _floorId, TowerBalancing _balancing)
	{
		this.floorId = _floorId;
		
		infoUI.SetFloorId(floorId);
		
		balancing = _balancing;
		FloorBalancing floorBalancing = balancing.GetFloor(floorId);
		
		shipPrefab = floorBalancing.ShipPrefab;
		
		updateUI();
		uiLayer.Allign();
	}
	
	/// <summary>
	/// Rebuilds all displayed state from saved floor data and balancing; called by Init, on
	/// matching upgrade messages and after a purchase.
	/// </summary>
	void updateUI()
	{
		floorCounter.text = this.floorId.ToString();
		
		FloorBalancing floorBalancing = balancing.GetFloor(floorId);
		TowersTowerFloor floorData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId);
		
		// The info panel is shown only for the one AB group compared here and is hidden otherwise.
		if (ABGroupUtil.ABGroup == "gameplay_v02_info_ui")
		{
			infoUI.gameObject.SetActive(true);
			
			double incomePerSec = 0;
			// Income is summed over every ship slot up to MaxShipCount, whether or not a ship has
			// been bought.
			for (int i=0; i<floorBalancing.MaxShipCount; i++)
			{
				incomePerSec += ships.ShipHelper.GetShipIncomePerSecond(balancing, floorId, i);
			}

			infoUI.SetIncome(incomePerSec);
			
			// see if the floor has a ship for wich we don't have a pilot
			bool hasUnpiloted = false;
			
			// The first slot with a bought ship and no assigned crew is enough to switch the panel
			// to the pilot-missing mode.
			for (int i=0; i<floorBalancing.MaxShipCount; i++)
			{
				if (floorData.HasBoughtShip(i) && !floorData.HasAssignedCrewMember(i))
				{
					hasUnpiloted = true;
					break;
				}
			}
			
			if (hasUnpiloted)
			{
				// floor has unpiloted ship(s)
				infoUI.SetMode(FloorInfoUI.FloorInfoMode.PilotMissing);
			}
			else
			{
				// floor is fully piloted
				infoUI.SetMode(FloorInfoUI.FloorInfoMode.Income);
			}		
		}
		else
		{
			infoUI.gameObject.SetActive(false);
		}

		int prevLevel;
		int nextLevel;
		// The bar spans the previous and next unlock levels returned here, with the current level
		// as its position and a step of 1.
		floorBalancing.GetNextUnlock(floorData.Level, out prevLevel, out nextLevel);

		upgradeProgress.SetBounds(prevLevel, nextLevel, 1);
		upgradeProgress.SetProgress(floorData.Level);
		
		levelCounter.text = floorData.Level.ToString();

		updateButton();
		updateDocks();
	}
	
	/// <summary>
	/// Enables the upgrade button only when the next level is affordable. At MaxFloorLevel the
	/// button stays disabled and the max label replaces the cost text. For example, with a
	/// next-level cost of 1000 and 999 credits, the button is disabled.
	/// </summary>
	void updateButton()
	{
		upgradeButton.SetButtonId(floorId.ToString());
		hangarButton.SetButtonId(floorId.ToString());
		
		int floorLevel = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId).Level;
		
		FloorBalancing floorBalancing = balancing.GetFloor(floorId);
		
		// The cost comes from the entry for the level the upgrade would reach.
		FloorBalancingEntry entry = floorBalancing.GetBalancing(floorLevel+1);
		
		if (floorLevel < balancing.MaxFloorLevel)
		{
			double cost = entry.Cost;
			
			upgradeButton.SetState(CurrencyManager.Instance.Credits >= cost);
			upgradeText.SetText(NumberFormatUtil.DoubleToFormatedString(cost, false));
			
			upgradeText.gameObject.SetActive(true);
			maxText.SetActive(false);
		}
		else
		{
			upgradeButton.SetState(false);
			
			upgradeText.gameObject.SetActive(false);
			maxText.SetActive(true);
		}
	}
	
	/// <summary>
	/// Adds a dock for each ship slot whose unlock level the floor has reached and never removes
	/// one, then refreshes every dock.
	/// </summary>
	void updateDocks()
	{
		FloorBalancing floorBalancing = balancing.GetFloor(floorId);
		TowersTowerFloor floorData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId);

		int count = floorBalancing.MaxShipCount;
		
		for (int i=0; i<count; i++)
		{
			if (floorData.Level >= floorBalancing.GetUnlockLevelForShip(i))
			{
				if (!existsDock(i))
				{
					addDock(i);
				}
			}
		}
		
		for (int i=0; i<dockObjects.Count; i++)
		{
			// List position is used as the ship index; the loop above appends docks in ascending
			// id order. Docks whose ship has not been bought are shown in holo mode.
			dockObjects[i].SetHoloMode(!floorData.HasBoughtShip(i));
			dockObjects[i].UpdateUI();
		}
	}
	
	bool existsDock(int _dockId)
    {
        for (int i=0; i<dockObjects.Count; i++)
        {
            if (dockObjects[i].DockId == _dockId)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Takes a dock from the pool, places it at the configured position for its id, binds it to
	/// this floor and hooks its click. dockPositions needs an entry for every id that can unlock.
	/// </summary>
	void addDock(int _dockId)
    {
        GameObject dockObject = PooledObjectManager.Instance.GetObject(dockPrefab);
        FloorDockUI dockUI = dockObject.GetComponent<FloorDockUI>();
		
		dockUI.RectTransform.SetParent(dockLayer, false);
		dockUI.RectTransform.anchoredPosition = dockPositions[_dockId];
		
		dockUI.SetBalancing(balancing, floorId, _dockId);
		
		dockUI.SetShip(shipLayer, shipPrefab);
		
		dockUI.Clicked += onDockClicked;
		
		dockObjects.Add(dockUI);
    }

	/// <summary>
	/// A dock click is routed through the hangar button, so it leads to the same floor upgrade
	/// menu.
	/// </summary>
	void onDockClicked(FloorDockUI _obj)
	{
		hangarButton.InjectClick();
	}
	
	/// <summary>
	/// Purchases one floor level. The max level and the credits are checked again here before
	/// anything is charged.
	/// </summary>
	void onButton(StatefulButton _button)
	{
		TowersTower towerData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
		int floorLevel = towerData.GetFloor(floorId).Level;
		
		FloorBalancing floorBalancing = balancing.GetFloor(floorId);

		FloorBalancingEntry entry = floorBalancing.GetBalancing(floorLevel + 1);

		if(floorLevel < balancing.MaxFloorLevel && CurrencyManager.Instance.Credits >= entry.Cost) {
			double cost = entry.Cost;

			DateTime currentTime = DateTime.UtcNow;
			double newBalance = CurrencyManager.Instance.Credits - cost;

			// The transaction records the target level, the cost and the resulting balance; it is
			// applied before the in-memory credits are reduced.
			UpgradeFloorTransaction ut = new UpgradeFloorTransaction(balancing.Id, floorId, floorLevel + 1);
			ut.SetCost(cost, newBalance, currentTime);
			TransactionDBManager.Instance.ApplyTransaction(ut);
			
			// update credit count
			CurrencyManager.Instance.ReduceCredits(cost);

			FloorUpgradeMessage msg = new FloorUpgradeMessage();
			msg.towerId = balancing.Id;
			msg.floorId = floorId;
			if(TowerContext.Instance != null) {
				// This floor's own onFloorUpgrade also receives the message and refreshes; other
				// listeners, such as the roof, update their totals.
				TowerContext.Instance.EventBus.Notify(msg);
			}

			int prevLevel;
			int nextLevel;
			// Called with the pre-upgrade level, so nextLevel is the unlock just above it; if the
			// new level equals it, this purchase reached that unlock. For example, at level 9 with
			// nextLevel 10, a 50% or 100% bonus unlock plays the bonus text animation.
			FloorUnlockType bonus = floorBalancing.GetNextUnlock(floorLevel, out prevLevel, out nextLevel);
			if(floorLevel + 1 == nextLevel) {
				string bonusText = null;
				if(bonus == FloorUnlockType.Bonus_50) {
					bonusText = "+50%";
				} else if(bonus == FloorUnlockType.Bonus_100) {
					bonusText = "+100%";
				}

				if(bonusText != null) {
					// bonus upgrade animation
		     		GameObject bfx = PooledObjectManager.Instance.GetObject(bonusAnim);
		            bfx.transform.SetParent(animLayer, false);
		            bfx.GetComponent<OneTimePoolableTextAnim>().StartAnimation(bonusText);
				}
			}
			
			// Refreshes directly as well, so the view updates even when no TowerContext exists to
			// deliver the message.
			updateUI();
			
            // upgrade animation
     		GameObject fx = PooledObjectManager.Instance.GetObject(upgradeAnim);
            fx.transform.SetParent(animLayer, false);
            fx.GetComponent<OneTimePoolableAnim>().StartAnimation();
		}
	}

	void onHangar(SimpleButton _btn)
	{
		if(TowerContext.Instance != null) {
			TowerContext.Instance.ShowFloorUpgradeMenu(floorId);
		}
	}

	/// <summary>
	/// Each dock's click handler is removed before release, so a reused dock cannot call back into
	/// this floor.
	/// </summary>
	void cleanupDocks()
    {
		for(int i = 0; i < dockObjects.Count; i++) {
			dockObjects[i].Clicked -= onDockClicked;
			PooledObjectManager.Instance.ReleaseObject(dockObjects[i]);
		}
		dockObjects.Clear();
    }
	
	/// <summary>
	/// Passes only if the serialized references are assigned and at least one dock position is
	/// configured.
	/// </summary>
	public bool DoSanityCheck(ISanityCheckLogger _log)
    {
        bool ret = true;

        ret &= SanityCheckUtil.checkAttributes(this, _log);

        if (dockPositions.Count <= 0)
        {
            ret = false;
			
            _log.Log("Floor has no dock positions!", this);
        }
        
        return ret;
    }
}
}
