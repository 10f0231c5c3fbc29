/*
 * Assembles the scrolling tower: a research floor on its own layer, plus the roof, an optional
 * construction floor, one view per claimed floor and a basement on the floor layer, ordered top to
 * bottom by sibling index. Which floors appear follows from saved tower data via
 * getHighestUnlockedFloor, and the layout is rebuilt on research and claim events. The pooled
 * views are created lazily on first request. It also collects and restores per-floor ship progress
 * for the suspend state.
 */
namespace aldetor.game.ui {
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using aldetor.objectpool;
using aldetor.util;
using aldetor.datatypes;
using aldetor.balancing;
using aldetor.sanitycheck;
using aldetor.sound;
using aldetor.ui;
using aldetor.transactions.db;
using aldetor.transactions;

public class TowerUI : MonoBehaviour, ISanityCheck
{
	[Header("UI")]
	[SerializeField, NotNull]
	private ScrollRect scrollRect;

	[SerializeField, NotNull]
	private RectTransform FloorLayer;
	
	[SerializeField, NotNull]
	private RectTransform CreditsFXLayer;

	[SerializeField, NotNull]
	private RectTransform ResearchLayer;

	TowerBalancing balancing;
	ResearchFloorUI researchFloorUI;
	RoofFloorUI roofFloorUI;
	BasementFloorUI basementFloorUI;
	ConstructionFloorUI constructionFloorUI;
	/// <summary>
	/// Claimed floor views keyed by floor id; created by getFloorUI on first request.
	/// </summary>
	Dictionary<int, FloorUI> floors = new Dictionary<int, FloorUI>();
	
    public bool DoSanityCheck(ISanityCheckLogger _log)
    {
        bool ret = true;

        ret &= SanityCheckUtil.checkAttributes(this, _log);

        return ret;
    }
    /// <summary>
    /// The floor layer, exposed as the reference for parallax.
    /// </summary>
    public RectTransform ParallaxReference
	{
		get {
			return FloorLayer;
		}
	}
	/// <summary>
	/// Must run before the layout is built, since every helper reads balancing.
	/// </summary>
	public void InitWithBalancing(TowerBalancing _balancing)
	{
		balancing = _balancing;
		createResearchFloor();
		updateFloorUI();
	}
	
	/// <summary>
	/// Research and claim events can change which floors are visible, so both rebuild the layout.
	/// </summary>
	void Start()
	{
		TowerContext.Instance.EventBus.AddListener<FloorResearchMessage>(onFloorResearch);
		TowerContext.Instance.EventBus.AddListener<FloorClaimMessage>(onFloorClaim);
	}

	void OnDestroy()
	{
		// Guarded because the context can already be null when this object is destroyed.
		if(TowerContext.Instance != null) {
			TowerContext.Instance.EventBus.RemoveListener(onFloorResearch);
			TowerContext.Instance.EventBus.RemoveListener(onFloorClaim);
		}
	}

	public void SetScrolling(bool _val)
	{
		scrollRect.enabled = _val;
	}

	void onFloorResearch(object _obj)
	{
		updateFloorUI();
	}

	void onFloorClaim(object _obj)
	{
		updateFloorUI();
	}

	void createResearchFloor()
	{
		GameObject o = PooledObjectManager.Instance.GetObject(balancing.ResearchFloorPrefab);
        o.transform.SetParent(ResearchLayer, false);
        researchFloorUI = o.GetComponent<ResearchFloorUI>();
		researchFloorUI.Init(balancing);
	}

	void cleanUpResearchFloor()
	{
		if(researchFloorUI != null) {
			PooledObjectManager.Instance.ReleaseObject(researchFloorUI);
			researchFloorUI = null;
		}
	}
	
	/// <summary>
	/// Walks up from floor 1 and stops at the first floor that has neither a level above 0 nor
	/// completed research, returning the last floor passed. For example, if floors 1 and 2 have
	/// levels, floor 3 is fully researched and floor 4 is neither, the result is 3. A gap hides
	/// every floor above it.
	/// </summary>
	int getHighestUnlockedFloor()
	{
		int floorCount = balancing.FloorCount;
		TowersTower towerData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
		int ret = 0;
		for(int i = 1; i <= floorCount; i++) {
			FloorBalancing floorBalancing = balancing.GetFloor(i);
			TowersTowerFloor floorData = towerData.GetFloor(i);
			if(floorData.Level > 0 || floorData.ResearchLevel >= floorBalancing.MaxResearchLevel) {
				if(i > ret) {
					ret = i;
				}
			} else {
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Sibling order is the roof at 0, the construction floor at 1 when a floor remains to build,
	/// then floors from highest to lowest, then the basement and the credits effects. For example,
	/// with 3 of 5 floors unlocked: roof 0, construction 1, floors 3, 2 and 1 at 2, 3 and 4,
	/// basement 5, credits FX 6.
	/// </summary>
	private void updateFloorUI()
	{
		int floor = getHighestUnlockedFloor();
		TowersTower towerData = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
		
		RoofFloorUI roof = getRoofFloor();
		roof.transform.SetSiblingIndex(0);
		int offset = 0;
		if (floor < balancing.FloorCount)
		{
			ConstructionFloorUI constructionFloor = getConstructionFloorUI();
			constructionFloor.transform.SetSiblingIndex(1);
			// Re-initialized only when the next floor id changes.
			if (constructionFloor.FloorId != floor + 1)
				constructionFloor.Init(floor + 1, balancing);
			offset = 1;
		}
		else
		{
			cleanConstructionFloorUI();
		}

		for(int i = floor; i > 0; i--) {
			TowersTowerFloor floorData = towerData.GetFloor(i);

			int floorsUp = floor - i + 1;

			// Unclaimed floors get no view, but their index slot is still counted in the offset
			// below.
			if(floorData.IsClaimed) {
				FloorUI floorUI = getFloorUI(i);
				floorUI.transform.SetSiblingIndex(floorsUp + offset);
			}
		}
		offset += floor;
		
		BasementFloorUI base_ = getBasementFloorUI();
		base_.transform.SetSiblingIndex(offset + 1);

		CreditsFXLayer.SetSiblingIndex(offset + 2);
	}

	/// <summary>
	/// Created on first use and bound to balancing once; later calls return the cached view.
	/// </summary>
	RoofFloorUI getRoofFloor()
	{
		if(roofFloorUI == null) {
            GameObject o = PooledObjectManager.Instance.GetObject(balancing.RoofPrefab);
            o.transform.SetParent(FloorLayer, false);
            roofFloorUI = o.GetComponent<RoofFloorUI>();
			roofFloorUI.SetBalancing(balancing);
		}

		return roofFloorUI;
	}
	
	/// <summary>
	/// Init runs only on creation; later calls reuse the stored view.
	/// </summary>
	FloorUI getFloorUI(int _id)
	{
		if(!floors.ContainsKey(_id)) {
			FloorBalancing floorBalancing = balancing.GetFloor(_id);
			
            GameObject o = PooledObjectManager.Instance.GetObject(floorBalancing.FloorPrefab);
            o.transform.SetParent(FloorLayer, false);
            FloorUI floorUI = o.GetComponent<FloorUI>();
			floorUI.Init(_id, balancing);
			floors.Add(_id, floorUI);
		}
		return floors[_id];
	}
	
	ConstructionFloorUI getConstructionFloorUI()
	{
		if(constructionFloorUI == null) {
            GameObject o = PooledObjectManager.Instance.GetObject(balancing.ConstructionPrefab);
            o.transform.SetParent(FloorLayer, false);
            constructionFloorUI = o.GetComponent<ConstructionFloorUI>();
		}
		
		return constructionFloorUI;
	}

	void cleanConstructionFloorUI()
	{
		if(constructionFloorUI != null) {
			PooledObjectManager.Instance.ReleaseObject(constructionFloorUI);
			constructionFloorUI = null;
		}
	}
	
	BasementFloorUI getBasementFloorUI()
	{
		if(basementFloorUI == null) {
            GameObject o = PooledObjectManager.Instance.GetObject(balancing.BasementFloorPrefab);
            o.transform.SetParent(FloorLayer, false);
            basementFloorUI = o.GetComponent<BasementFloorUI>();
		}
		
		return basementFloorUI;
	}

	void cleanFloors()
    {
		if(roofFloorUI != null) {
			PooledObjectManager.Instance.ReleaseObject(roofFloorUI);
			roofFloorUI = null;
		}

		foreach(KeyValuePair<int, FloorUI> kvp in floors) {
			PooledObjectManager.Instance.ReleaseObject(kvp.Value);
		}

		floors.Clear();

		cleanConstructionFloorUI();

		if(basementFloorUI != null) {
			PooledObjectManager.Instance.ReleaseObject(basementFloorUI);
			basementFloorUI = null;
		}
    }
	
	/// <summary>
	/// Progress arrays keyed by floor id, one for each floor view created so far.
	/// </summary>
	public Dictionary<int, float[]> GetProgress()
	{
		Dictionary<int, float[]> ret = new Dictionary<int, float[]>();
		foreach(KeyValuePair<int, FloorUI> kvp in floors) {
			ret.Add(kvp.Key, kvp.Value.GetShipProgress());
		}
		return ret;
	}

	/// <summary>
	/// Each floor view restores from the saved state entry for its own FloorId.
	/// </summary>
	public void SetProgress(TowersTowerSuspendState _state)
	{
		foreach(KeyValuePair<int, FloorUI> kvp in floors) {
			kvp.Value.SetShipProgress(_state.GetFloor(kvp.Value.FloorId));
		}
	}	
}
}
