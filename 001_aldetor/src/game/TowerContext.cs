/*
 * Runs the tower scene. It picks the tower balancing named by the config Lifecycle stored before
 * the load, sets up the tower UI, and opens menus on the menu screen stack. On start, and on
 * resumes not caused by an ad, it settles offline time: it simulates idle earnings from the
 * suspend state, offers a doubled reward for watching an ad, and records an enter transaction. On
 * pause, or when leaving through the back button, it records a leave transaction with the UI
 * progress. Double-income boosts are read from the transaction database; they double credits while
 * active, are removed once expired, and are shortened by the time already used.
 */
using aldetor.ads;
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.logging;
using aldetor.sanitycheck;
using aldetor.transactions;
using aldetor.transactions.db;
using aldetor.ui;
using aldetor.ui.screens;
using aldetor.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Logger = aldetor.logging.Logger;

namespace aldetor.game
{
    public class TowerContext : MonoBehaviour, ISanityCheck
    {

        private static Logger log = LogManager.Instance.GetLogger(typeof(TowerContext), false);

        /* static instance */

        private static TowerContext instance = null;

        public static TowerContext Instance { get { return instance; } }

        /* UI */

        [Header("UI")]
        [SerializeField]
        [NotNull]
        private TowerUI towerUI = null;

        /* Screens */

        [Header("Screens")]
        [SerializeField]
        [NotNull]
        private IScreen floorUpgradeScreen = null;
        [SerializeField]
        [NotNull]
        private IScreen idleRewardScreen = null;
        [SerializeField]
        [NotNull]
        private IScreen leaveGameScreen = null;
        [SerializeField]
        [NotNull]
        private IScreen gameMenuScreen = null;
        [SerializeField]
        [NotNull]
        private IScreen doubleIncomeBoostScreen = null;

        /* Balancing */

        [Header("Balancing")]
        [SerializeField]
        [NotNull]
        private GlobalBalancing globalBalancing = null;
        [SerializeField]
        private TowerBalancingList towers = null;
        /// <summary>
        /// Set in Awake from the stored config. It stays null when the config or a matching tower
        /// is missing, and later methods read its Id.
        /// </summary>
        private TowerBalancing towerBalancing = null;

        /* eventbus */
        private EventBus eventBus = new EventBus();

        public EventBus EventBus { get { return eventBus; } }

        /// <summary>
        /// Returns null while towerUI is unassigned.
        /// </summary>
        public RectTransform ParallaxReference 
        { 
            get 
            {
                if(towerUI != null)
                {
                    return towerUI.ParallaxReference;
                }
                return null;
            }
        }

        private TowerBalancing getTowerBalancingById(string _towerId)
        {
            // A linear search over the serialized list: the first tower with a matching Id wins,
            // and null means no match.
            for(int i = 0; i < towers.Count; i++)
            {
                if(towers[i].Id == _towerId)
                {
                    return towers[i];
                }
            }
            return null;
        }

        public TowerBalancing CurrentTower { get { return towerBalancing; } }

        private void Awake()
        {
            // A duplicate only logs and returns, so it never reads the config and its
            // towerBalancing stays null.
            if((instance != null) && (instance.GetInstanceID() != GetInstanceID()))
            {
                log.Err("Found duplicate TowerContext.");
                return;
            }
            instance = this;
            TowerContextConfig config = ContextConfigStore.Instance.GetConfig<TowerContextConfig>();
            if(config == null)
            {
                log.Err("No Context Config available.");
                return;
            }
            towerBalancing = getTowerBalancingById(config.TowerId);
            if(towerBalancing == null)
            {
                log.Err("No TowerBalancing found with id: " + config.TowerId);
                return;
            }
        }

        private void OnDestroy()
        {
            if((instance != null) && (instance.GetInstanceID() == GetInstanceID()))
            {
                instance = null;
            }
        }

        // Use this for initialization
        private void Start()
        {
            // Applies the same density-based drag threshold as Lifecycle to this scene's
            // EventSystem.
            EventSystem.current.pixelDragThreshold = (int)(Screen.dpi / 11.5f);
            towerUI.InitWithBalancing(towerBalancing);
            // Registers onBackButton as this context's back action, reached through
            // BackButtonStack.Notify from Update.
            BackButtonStack.Instance.SetContextCallback(onBackButton);
            handleIdleReward();
            // Players in the no-banner A/B group never have banners enabled.
            if(ABGroupUtil.ABGroup != "gameplay_v02_no_banner")
            {
                IronSrcBannerManager.Instance.EnableBanners();
            }
        }

        public void SetTowerScrolling(bool _val)
        {
            if(towerUI != null)
            {
                towerUI.SetScrolling(_val);
            }
        }

        private void Update()
        {
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                BackButtonStack.Instance.Notify();
            }
        }

        private void onBackButton()
        {
            LeaveGameScreen.Config config = new LeaveGameScreen.Config();
            // Confirming the leave records the tower's leave state, then the lifecycle's
            // notifications and session end, before Application.Quit. Cancelling only closes the
            // screen.
            config.ClosedCallback = (_leave) => 
            {
                ScreenController.MenuInstance.PopScreen(null);
                if(_leave)
                {
                    HandleSuspend();
                    Lifecycle.Instance.HandleSuspend();
                    Application.Quit();
                }
            };
            ScreenController.MenuInstance.PushScreen(leaveGameScreen, config);
        }

        public void ShowFloorUpgradeMenu(int _floorId)
        {
            FloorUpgradeScreen.Config config = new FloorUpgradeScreen.Config();
            config.balancing = towerBalancing;
            config.FloorId = _floorId;
            config.ClosedCallback = () => 
            {
                ScreenController.MenuInstance.PopScreen(null);
            };
            ScreenController.MenuInstance.PushScreen(floorUpgradeScreen, config);
        }

        public void ShowGameMenu()
        {
            //do not show this when there is an active tutorial
            if (ScreenController.TutorialInstance.ScreenCount > 0) return;
            GameMenuScreen.Config config = new GameMenuScreen.Config();
            config.ClosedCallback = () => 
            {
                ScreenController.MenuInstance.PopScreen(null);
            };
            ScreenController.MenuInstance.PushScreen(gameMenuScreen, config);
        }

        public void ShowDoubleIncomeBoostScreen()
        {
            DoubleIncomeBoostScreen.Config config = new DoubleIncomeBoostScreen.Config();
            config.balancing = towerBalancing;
            config.ClosedCallback = () => 
            {
                ScreenController.MenuInstance.PopScreen(null);
            };
            ScreenController.MenuInstance.PushScreen(doubleIncomeBoostScreen, config);
        }

        /// <summary>
        /// Doubles _val while a DoubleIncome boost is active, so 150 becomes 300. An expired boost
        /// found here is removed through a transaction as a side effect, and the value is returned
        /// unchanged.
        /// </summary>
        public double GetBoostedTowerCredits(double _val)
        {
            DateTime now = DateTime.UtcNow;
            TowersTowerBoosts.TowerBoostEntry boost = TransactionDBManager.Instance.Towers.GetTower(towerBalancing.Id).Boosts.GetBoost(TowersTowerBoosts.TowerBoostType.DoubleIncome);
            if(boost != null && !boost.IsActive(now))
            {
                RemoveTowerBoostTransaction transaction = new RemoveTowerBoostTransaction(towerBalancing.Id, TowersTowerBoosts.TowerBoostType.DoubleIncome);
                TransactionDBManager.Instance.ApplyTransaction(transaction);
                boost = null;
            }
            if(boost != null)
            {
                return _val * 2;
            }
            return _val;
        }

        private void handleIdleReward()
        {
            DateTime now = DateTime.UtcNow;
            TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(towerBalancing.Id);
            // With no pending idle reward there is no offline time to settle, so the UI just
            // restores the saved progress.
            if(!tower.SuspendState.PendingIdleReward)
            {
                towerUI.SetProgress(tower.SuspendState);
                return;
            }
            TowerOfflineSimulator simulator = new TowerOfflineSimulator(towerBalancing);
            List<OfflineEarningsPhase>  offlineEarningsPhases = globalBalancing.OfflineEarnings.GetPhases();
            // Each offline phase adds a duration and an earnings factor to the simulator, in the
            // order balancing lists them.
            for(int i = 0; i < offlineEarningsPhases.Count; i++)
            {
                simulator.AddTimeSetting(offlineEarningsPhases[i].PhaseTime, offlineEarningsPhases[i].PhaseFactor);
            }
            TowersTowerBoosts.TowerBoostEntry boost = tower.Boosts.GetBoost(TowersTowerBoosts.TowerBoostType.DoubleIncome);
            if(boost != null && !boost.IsActive(now))
            {
                boost = null;
            }
            // Only the part of an active boost still left is simulated; a boost ending ten minutes
            // from now gives a ten-minute double-income window.
            if(boost != null)
            {
                TimeSpan durationLeft = boost.EndTime.Subtract(now);
                simulator.SetDoubleIncomeDuration(durationLeft);
            }
            simulator.Simulate(now, tower.SuspendState);
            TowersTowerSuspendState state = simulator.State;
            towerUI.SetProgress(state);
            // A reward screen appears only for positive credits when offline earnings are
            // unlocked. Otherwise an enter transaction with zero offline credits is written at
            // once.
            if(simulator.OfflineCredits > 0 && globalBalancing.OfflineEarnings.IsUnlocked)
            {
                double offlineCredits = simulator.OfflineCredits;
                IdleRewardScreen.Config idleRewardConfig = new IdleRewardScreen.Config();
                idleRewardConfig.credits = offlineCredits;
                // now and offlineCredits are captured when the screen opens, so the transaction
                // uses that time even if the player closes the screen later. Watching the ad
                // doubles the reward, so 500 credits become 1000, and the doubled amount is both
                // added and recorded.
                idleRewardConfig.ClosedCallback = (_watched) =>
                {
                    if(_watched)
                    {
                        AppsFlyer.trackRichEvent("ad_watched", new System.Collections.Generic.Dictionary<string, string>());
                        offlineCredits *= 2;
                    }
                    ScreenController.MenuInstance.PopScreen(null);
                    CurrencyManager.Instance.AddCredits(offlineCredits);
                    EnterTowerTransaction_v2 transaction = new EnterTowerTransaction_v2(towerBalancing.Id, CurrencyManager.Instance.Credits, now);
                    transaction.SetOfflineData(offlineCredits, simulator.OfflineTime, _watched);
                    TransactionDBManager.Instance.ApplyTransaction(transaction);
                };
                // An idle reward screen already on top is popped first, so a resume while it is
                // open replaces it instead of stacking a second one.
                if(ScreenController.MenuInstance.GetCurrentScreenId() == idleRewardScreen.GetScreenId())
                {
                    ScreenController.MenuInstance.PopScreen(null);
                }
                ScreenController.MenuInstance.PushScreen(idleRewardScreen, idleRewardConfig);
            }
            else
            {
                EnterTowerTransaction_v2 transaction = new EnterTowerTransaction_v2(towerBalancing.Id, CurrencyManager.Instance.Credits, now);
                transaction.SetOfflineData(0.0, simulator.OfflineTime, false);
                TransactionDBManager.Instance.ApplyTransaction(transaction);
            }
            // Runs right after the screen is pushed, before the player closes it.
            cleanupBoosts(now, TowersTowerBoosts.TowerBoostType.DoubleIncome);
        }

        /// <summary>
        /// An expired boost is removed, and an active one is reduced by the time since its
        /// StartTime. A boost started at 9:00 and cleaned at 9:20 loses 20 minutes.
        /// </summary>
        private void cleanupBoosts(DateTime _now, TowersTowerBoosts.TowerBoostType _type)
        {
            TowersTowerBoosts.TowerBoostEntry boost = TransactionDBManager.Instance.Towers.GetTower(towerBalancing.Id).Boosts.GetBoost(_type);
            if(boost != null && !boost.IsActive(_now))
            {
                RemoveTowerBoostTransaction transaction = new RemoveTowerBoostTransaction(towerBalancing.Id, _type);
                TransactionDBManager.Instance.ApplyTransaction(transaction);
                boost = null;
            }
            if(boost != null)
            {
                TimeSpan usedDuration = _now.Subtract(boost.StartTime);
                ReduceTowerBoostTransaction transaction = new ReduceTowerBoostTransaction(towerBalancing.Id, _type, usedDuration);
                TransactionDBManager.Instance.ApplyTransaction(transaction);
            }
        }

        private void OnApplicationPause(bool _paused)
        {
            if(_paused)
            {
                HandleSuspend();
            }
            else
            {
                // Resumes within five minutes of SetWatchingAd skip the idle reward, so coming
                // back from an ad does not settle offline time again.
                if(!Lifecycle.Instance.IsWatchingAd)
                {
                    handleIdleReward();
                }
            }
        }

        public void HandleSuspend()
        {
            DateTime now = DateTime.UtcNow;
            TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(towerBalancing.Id);
            // While an idle reward is still pending, this call writes nothing and leaves the
            // stored suspend state as it is.
            if(!tower.SuspendState.PendingIdleReward)
            {
                LeaveTowerTransaction_v2 transaction = new LeaveTowerTransaction_v2(towerBalancing.Id, now, towerUI.GetProgress());
                TransactionDBManager.Instance.ApplyTransaction(transaction);
            }
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        /// <summary>
        /// Passed through ContextConfigStore from Lifecycle.switchToTower to Awake. TowerId must
        /// match an Id in the serialized towers list.
        /// </summary>
        public class TowerContextConfig
        {
            public string TowerId;
        }
    }
}
