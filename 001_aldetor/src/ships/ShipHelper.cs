/*
 * Computes one ship's economy from the tower balancing, the stored floor level and crew perks:
 * income per payout, duration of one cycle, and income per second. Each method returns 0 while the
 * floor's level is below the ship's unlock level. Otherwise it looks up balancing for the floor
 * level plus a crew bonus level and scales it by 1 plus the matching crew boost.
 */
using aldetor.balancing;
using aldetor.crewmember;
using aldetor.transactions.db;
using System;

namespace aldetor.ships
{

    public static class ShipHelper
    {

        /// <summary>
        /// Example: a ProductionRate of 100 at the effective level and an income boost of 0.2 give
        /// 100 * 1.2 = 120 credits per payout.
        /// </summary>
        public static double GetShipIncome(TowerBalancing _balancing, int _floorId, int _shipIdx)
        {
            TowersTowerFloor floorTransaction = TransactionDBManager.Instance.Towers.GetTower(_balancing.Id).GetFloor(_floorId);
            FloorBalancing floorBalancing = _balancing.GetFloor(_floorId);
            if (floorTransaction.Level >= floorBalancing.GetUnlockLevelForShip(_shipIdx))
            {
                // The bonus-level perk is truncated to an int, so a value of 1.9 adds one level.
                int bonusLevel = (int)CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.BonusLevel, _balancing.Id, _floorId, _shipIdx);
                double baseIncome = floorBalancing.GetBalancing(floorTransaction.Level + bonusLevel).ProductionRate;
                float incomeBoost = 1f + CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.Income, _balancing.Id, _floorId, _shipIdx);
                return baseIncome * incomeBoost;
            }
            return 0;
        }

        public static double GetShipDuration(TowerBalancing _balancing, int _floorId, int _shipIdx)
        {
            TowersTowerFloor floorTransaction = TransactionDBManager.Instance.Towers.GetTower(_balancing.Id).GetFloor(_floorId);
            FloorBalancing floorBalancing = _balancing.GetFloor(_floorId);
            if(floorTransaction.Level >= floorBalancing.GetUnlockLevelForShip(_shipIdx))
            {
                int bonusLevel = (int)CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.BonusLevel, _balancing.Id, _floorId, _shipIdx);
                double baseDuration = floorBalancing.GetBalancing(floorTransaction.Level + bonusLevel).ProductionTime;
                float durationBoost = 1f + CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.Duration, _balancing.Id, _floorId, _shipIdx);
                // Clamped so a cycle never runs shorter than the prefab's MinimumDuration; for
                // example, ProductionTime 2, no boost and a minimum of 3 give 3.
                return Math.Max(floorBalancing.ShipPrefab.MinimumDuration, baseDuration * durationBoost);
            }
            return 0;
        }

        public static double GetShipIncomePerSecond(TowerBalancing _balancing, int _floorId, int _shipIdx)
        {
            TowersTowerFloor floorTransaction = TransactionDBManager.Instance.Towers.GetTower(_balancing.Id).GetFloor(_floorId);
            FloorBalancing floorBalancing = _balancing.GetFloor(_floorId);
            // Only ships with an assigned crew member count, since only those unload without taps;
            // the others give 0. Example: 120 credits per 6 s cycle give 20 per second.
            if (floorTransaction.Level >= floorBalancing.GetUnlockLevelForShip(_shipIdx) && floorTransaction.HasAssignedCrewMember(_shipIdx))
            {
                int bonusLevel = (int)CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.BonusLevel, _balancing.Id, _floorId, _shipIdx);
                double baseIncome = floorBalancing.GetBalancing(floorTransaction.Level + bonusLevel).ProductionRate;
                float incomeBoost = 1f + CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.Income, _balancing.Id, _floorId, _shipIdx);

                double baseDuration = floorBalancing.GetBalancing(floorTransaction.Level + bonusLevel).ProductionTime;
                float durationBoost = 1f + CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.Duration, _balancing.Id, _floorId, _shipIdx);
                return (baseIncome * incomeBoost) / Math.Max(floorBalancing.ShipPrefab.MinimumDuration, baseDuration * durationBoost);
            }
            return 0;
        }
    }
}
