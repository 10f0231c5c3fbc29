/*
 * Holds the design data for one floor type as an asset: its prefab, its ship config, ship unlock
 * prices, a level-ordered list of feature unlocks and one balancing entry per floor level. Level
 * lookups are 1-based: GetBalancing maps level n to entry n-1 and returns null outside the range,
 * and the cost helpers build on it. DoSanityCheck enforces the data rules the lookups rely on,
 * such as rising cost and production per level and a top ship count equal to the prefab's dock
 * count.
 */
using System.Linq;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.sanitycheck;
using aldetor.ships;
using UnityEngine;


namespace aldetor.balancing
{
    [CreateAssetMenu(menuName = "AldeTor/Balancing/Floor")]
    public class FloorBalancing : ScriptableObject, ISanityCheck
    {
        #region Editor Variables

        [Header("Prefabs")]
        [SerializeField, NotNull()]
        private FloorUI floorPrefab;

        [Header("Ships")]
        [SerializeField, NotNull()]
        private ShipConfig ship;

        [SerializeField()]
        private ShipUnlockEntryList shipUnlocks = new ShipUnlockEntryList();

        [Header("Unlocks")]
        [SerializeField()]
        private FloorUnlockList unlocks = new FloorUnlockList();

        [Header("Levels")]
        [SerializeField()]
        private FloorBalancingEntryList balancing = new FloorBalancingEntryList();

        #endregion

        #region Properties

        public FloorUI FloorPrefab { get { return floorPrefab; } }
        public FlyingShipUI ShipPrefab { get { return ship.Prefab; } }
        public ShipConfig ShipConfig { get { return ship; } }

        #endregion

        #region Public API

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            bool result = true;

            // Results are ANDed, so once a check fails the result stays false while the later
            // checks still run and log their messages.
            result &= SanityCheckUtil.checkAttributes(this, _log);

            //check order of unlocks


            for (int i = 0; i < unlocks.Count; i++)
            {
                if (i > 0)
                {
                    // Unlock levels must rise strictly, because FloorUnlockList.GetNextUnlock and
                    // IsUnlocked stop at the first entry above the given level.
                    if (unlocks[i - 1].Level >= unlocks[i].Level)
                    {
                        result = false;
                        _log.Log("Floor unlocks are not sorted correctly!", this);
                    }
                }

                // None is what GetNextUnlock returns when no unlock is left, so it cannot also
                // appear as an entry.
                if (unlocks[i].Type == FloorUnlockType.None)
                {
                    result = false;
                    _log.Log("Floor unlocks contains a None-Entry.", this);
                }
            }

            int maxShipCount = 0;

            // Tracks the largest ship count over all levels while each pair of neighbouring levels
            // is compared.
            for (int i = 0; i < balancing.Count; i++)
            {
                if (maxShipCount < balancing[i].ShipCount)
                {
                    maxShipCount = balancing[i].ShipCount;
                }

                if (i > 0)
                {
                    // Cost pairs start at (1,2), so costs 0, 0, 100 pass, while 0, 0, 0 fails and
                    // logs idx 2.
                    if (i >= 2)
                    {

                        //First 2 levels are free
                        if (balancing[i - 1].Cost >= balancing[i].Cost)
                        {
                            result = false;
                            _log.Log("Floor Balancing Cost is not strictly monotonic increasing. idx: " + i, this);
                        }
                    }


                    if (balancing[i - 1].ProductionRate >= balancing[i].ProductionRate)
                    {
                        result = false;
                        _log.Log("Floor Balancing Production is not strictly monotonic increasing. idx: " + i, this);
                    }


                    // Ship count may stay the same from one level to the next but may not drop.
                    if (balancing[i - 1].ShipCount > balancing[i].ShipCount)
                    {
                        result = false;
                        _log.Log("Floor Balancing Ship Count is not monotonic increasing. idx: " + i, this);
                    }
                }
            }


            // The highest ship count must equal the prefab's dock count; with no balancing entries
            // maxShipCount stays 0.
            if (floorPrefab != null && maxShipCount != floorPrefab.DockCount)
            {
                result = false;
                _log.Log("Floor Balancing Shipcount (" + maxShipCount + ") does not match Floor Dock Count (" + floorPrefab.DockCount + ")", this);
            }

            return result;
        }

        #endregion
        #region Level Up

        public int LevelCount
        {
            get
            {
                return balancing.Count;
            }
        }

        /// <summary>
        /// Level 1 reads entry 0; level 0 or any level above LevelCount yields null.
        /// </summary>
        public FloorBalancingEntry GetBalancing(int _level)
        {
            int idx = _level - 1;
            if (idx >= 0 && idx < balancing.Count)
            {
                return balancing[idx];
            }
            return null;
        }

        /// <summary>
        /// Requires 1 &lt;= level &lt;= LevelCount; outside that range the null entry throws
        /// NullReferenceException on Cost.
        /// </summary>
        public double GetUpgradeCost(int _level)
        {
            FloorBalancingEntry entry = GetBalancing(_level);
            return entry.Cost;
        }

        /// <summary>
        /// Sums the costs of _count consecutive levels, e.g. start 3 and count 2 add the costs of
        /// levels 3 and 4; a count of zero or less returns 0.
        /// </summary>
        public double GetUpgradeCost(int _startLevel, int _count)
        {
            double result = 0;
            for (int i = 0; i < _count; i++)
            {
                result += GetUpgradeCost(_startLevel + i);
            }
            return result;
        }

        /// <summary>
        /// Reads the last level's ship count; because the sanity check keeps ship counts
        /// non-decreasing, that is also the maximum.
        /// </summary>
        public int MaxShipCount
        {
            get
            {
                FloorBalancingEntry entry = GetBalancing(balancing.Count);
                return entry.ShipCount;
            }
        }

        #endregion
        #region Ship Unlock

        public int GetUnlockLevelForShip(int _idx)
        {
            // Out-of-range indexes clamp to the first or last entry, e.g. index 7 with 3 ship
            // unlocks reads entry 2.
            _idx = Mathf.Clamp(_idx, 0, shipUnlocks.Count - 1);

            return shipUnlocks[_idx].Level;
        }

        public double GetPurchaseCostForShip(int _idx)
        {
            _idx = Mathf.Clamp(_idx, 0, shipUnlocks.Count - 1);

            return shipUnlocks[_idx].Cost;
        }

        #endregion
        #region Research Floor

        public int MaxResearchLevel { get { return 10; } }

        #endregion
        #region Unlock helpers

        /// <summary>
        /// Delegates to FloorUnlockList; the out values give the unlock levels just before and just
        /// after _level.
        /// </summary>
        public FloorUnlockType GetNextUnlock(int _level, out int _minLevel, out int _maxLevel)
        {
            return unlocks.GetNextUnlock(_level, out _minLevel, out _maxLevel);
        }

        /// <summary>
        /// The unlock cost is the cost stored for level 1.
        /// </summary>
        public double GetUnlockUpgradeCost()
        {
            return GetBalancing(1).Cost;
        }

        #endregion

        #region API for Designer Toolkit

        public void ClearBalancing()
        {
        }

        public void AddBalancing(FloorBalancingEntry _entry)
        {
        }

        public void AddUnlock(FloorUnlockEntry _entry)
        {
        }

        /// <summary>
        /// Appends without sorting, so the ship unlock getters read the entries by index in the
        /// order added here.
        /// </summary>
        public void AddShipUnlock(int _level, double _cost)
        {
            ShipUnlockEntry newShipUnlock = new ShipUnlockEntry(_level, _cost);
            shipUnlocks.Add(newShipUnlock);
        }

        #endregion
    }
}
