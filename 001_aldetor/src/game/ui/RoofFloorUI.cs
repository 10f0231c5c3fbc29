/*
 * Roof view listing the tower's fleet size and income per second across all floors. SetBalancing
 * binds the tower and fills both values. Fleet and income refresh on every FloorUpgradeMessage,
 * and income is also recomputed every frame, so boost changes appear without an event.
 */
namespace aldetor.game.ui {
using UnityEngine;
using UnityEngine.UI;

using aldetor.objectpool;
using aldetor.ui;
using aldetor.util;
using aldetor.datatypes;
using aldetor.balancing;
using aldetor.sound;
using aldetor.sanitycheck;

using aldetor.transactions.db;

public class RoofFloorUI : Poolable {

	[SerializeField, NotNull]
	LocalizableText income;

	[SerializeField, NotNull]
	LocalizableText fleet;

	[SerializeField, NotNull]
	LocalizableText zone;

	/// <summary>
	/// Set by SetBalancing; both update methods read the tower id and the floor rules from it.
	/// </summary>
	TowerBalancing balancing;
	
	public void SetBalancing(TowerBalancing _balancing)
	{
		balancing = _balancing;
		updateFleet();
		updateIncome();
	}
	
	public override void OnPooledInit()
    {
		zone.SetText(0);
		fleet.SetText(0);

		zone.SetText(1);

		if(TowerContext.Instance != null) {
			TowerContext.Instance.EventBus.AddListener<FloorUpgradeMessage>(onFloorUpgrade);
		}
	}

    public override void OnPooledRelease()
    {
		if(TowerContext.Instance != null) {
			TowerContext.Instance.EventBus.RemoveListener(onFloorUpgrade);
		}
    }

	void onFloorUpgrade(object _obj)
	{
		updateIncome();
		updateFleet();
	}

	/// <summary>
	/// Adds the ShipCount of the current level's entry for each floor with a level above 0, so it
	/// counts the ships the level allows rather than the ships bought.
	/// </summary>
	void updateFleet()
    {
		int shipCount = 0;
        int floorCount = balancing.FloorCount;

        TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
        for (int i = 1; i <= floorCount; i++)
        {
            FloorBalancing floorBalancing = balancing.GetFloor(i);
            TowersTowerFloor floorData = tower.GetFloor(i);

            // Floor is unlocked when level is greater than zero
			if(floorData.Level > 0)
            {
                int ships = floorBalancing.GetBalancing(floorData.Level).ShipCount;
                shipCount += ships;
            }
        }

		fleet.SetText(shipCount);
	}
	
	/// <summary>
	/// For each floor, every ship slot up to the level's ShipCount that has an assigned crew member
	/// adds ProductionRate / ProductionTime. For example, rate 10 and time 2 with two crewed slots
	/// give 10 credits per second. Floors without an entry for their level add nothing.
	/// </summary>
	void updateIncome()
	{
        double income = 0;
        int floorCount = balancing.FloorCount;

        TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(balancing.Id);
        for (int i = 1; i <= floorCount; i++)
        {
            FloorBalancing floorBalancing = balancing.GetFloor(i);
            TowersTowerFloor floorData = tower.GetFloor(i);

            FloorBalancingEntry floorEntry = floorBalancing.GetBalancing(floorData.Level);

            if (floorEntry != null)
            {
                for (int j = 0; j < floorEntry.ShipCount; j++)
                {
                    // check if crew member is available for this ship
                    if (floorData.HasAssignedCrewMember(j))
                    {
                        income += (floorEntry.ProductionRate / floorEntry.ProductionTime);
                    }
                }
            }
        }

		double boostedIncome = income;
		
		if(TowerContext.Instance != null) {
			// The raw sum is passed through the tower's boost calculation when a context exists;
			// otherwise it is shown unboosted.
			boostedIncome = TowerContext.Instance.GetBoostedTowerCredits(income);
		}
		
		this.income.SetText(NumberFormatUtil.DoubleToFormatedString(boostedIncome, false));
	}
	
	/// <summary>
	/// Recomputes income every frame, walking all floors each time.
	/// </summary>
	void Update()
	{
		updateIncome();
	}
}
}
