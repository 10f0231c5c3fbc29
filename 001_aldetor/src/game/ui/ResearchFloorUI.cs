/*
 * Shows the research floor at the top of a tower: a menu button, a boost button and a static
 * flying ship for the next floor being researched. Init picks the floor above the highest built
 * one. Each FloorResearchMessage re-scans floors from 2 upward and shows the ship of the first
 * floor whose research is not complete. Ships come from the object pool and are swapped only when
 * the prefab changes.
 */
namespace aldetor.game.ui {
using UnityEngine;
using UnityEngine.UI;


using aldetor.objectpool;
using aldetor.util;
using aldetor.ui;
using aldetor.sanitycheck;
using aldetor.datatypes;
using aldetor.balancing;
using aldetor.transactions.db;
using aldetor.transactions;
	
public class ResearchFloorUI : Poolable, ISanityCheck {

	[Header("Menu")]
	[SerializeField, NotNull]
	private StatefulButton menuButton;

	[Header("Boost")]
	[SerializeField, NotNull]
	private StatefulButton BoostButton;
	
	[SerializeField, NotNull]
	private GameObject BoostText;
	
	[SerializeField, NotNull]
	private Text TimerText;

	[Header("Layers")]
	[SerializeField, NotNull]
	private ScreenAllignedUI uiLayerRight;
	
	[SerializeField, NotNull]
	private ScreenAllignedUI uiLayerLeft;

	[SerializeField, NotNull]
	private RectTransform shipLayer;

	TowerBalancing balancing;
	/// <summary>
	/// The pooled ship currently shown, or null; owned by this view and released by cleanupShip.
	/// </summary>
	FlyingShipUI shipUI;

	public override void OnPooledInit()
    {
		uiLayerRight.Allign();
		uiLayerLeft.Allign();
		
		// menu button
		menuButton.Clicked += onMenuButton;
		
		// boost button
		BoostButton.Clicked += onBoostButton;
		
		// Research progress changes which floor's ship is displayed.
		TowerContext.Instance.EventBus.AddListener<FloorResearchMessage>(onResearchUpgrade);

		CurrencyManager.Instance.CreditsChanged += updateButton;
    }
	
	public override void OnPooledRelease()
	{
		// menu button
		menuButton.Clicked -= onMenuButton;
		
		// boost button
		BoostButton.Clicked -= onBoostButton;
		
		TowerContext.Instance.EventBus.RemoveListener(onResearchUpgrade);

		CurrencyManager.Instance.CreditsChanged -= updateButton;
	}
	
	void onMenuButton(StatefulButton _obj)
	{
		if(TowerContext.Instance != null) {
			TowerContext.Instance.ShowGameMenu();
		}
	}
	
	void onBoostButton(StatefulButton _obj)
	{
		if(TowerContext.Instance != null) {
			TowerContext.Instance.ShowDoubleIncomeBoostScreen();
		}
	}

	void updateButton()
	{
	}
	
	/// <summary>
	/// Floors are scanned from 2 to FloorCount, and the first one with ResearchLevel below
	/// MaxResearchLevel supplies the ship. When every floor is fully researched, the current ship
	/// stays.
	/// </summary>
	void onResearchUpgrade(object _obj)
	{
		int topFloorId = balancing.FloorCount;
		TowersTower towerData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
		for(int i = 2; i <= topFloorId; i++) {
			FloorBalancing floorBalancing = balancing.GetFloor(i);
			TowersTowerFloor floorData = towerData.GetFloor(i);
			if(floorData.ResearchLevel < floorBalancing.MaxResearchLevel) {
				setShip(floorBalancing.ShipPrefab);
				break;
			}
		}
		updateButton();
	}
	
	public void Init(TowerBalancing _balancing)
	{
		balancing = _balancing;
		// When HighestFloor already equals FloorCount, no ship is set.
		int nextFloorId = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).HighestFloor + 1;
		
		if (nextFloorId <= balancing.FloorCount)
		{
			FloorBalancing floorBalancing = balancing.GetFloor(nextFloorId);
			setShip(floorBalancing.ShipPrefab);
		}
		
		updateButton();
	}
	
	/// <summary>
	/// Comparing pooling ids keeps the current ship when the same prefab is requested again, so
	/// repeated research messages don't release and re-fetch it.
	/// </summary>
	void setShip(FlyingShipUI _prefab)
	{
		if(shipUI != null && shipUI.PoolingId == _prefab.PoolingId) {
			return;
		}
		
		cleanupShip();
		
		GameObject shipObject = PooledObjectManager.Instance.GetObject(_prefab);
        shipObject.transform.SetParent(shipLayer, false);
		shipUI = shipObject.GetComponent<FlyingShipUI>();
		
		shipUI.StartStaticAnim();
	}

	/// <summary>
	/// Returns the shown ship to the pool and clears the reference, so setShip and later calls see
	/// no ship.
	/// </summary>
	void cleanupShip()
	{
		if(shipUI != null) {
		
			PooledObjectManager.Instance.ReleaseObject(shipUI);
			
			shipUI = null;
		}
	}
	
	public bool DoSanityCheck(ISanityCheckLogger _log)
	{
        return SanityCheckUtil.checkAttributes(this, _log);
	}
}
}
