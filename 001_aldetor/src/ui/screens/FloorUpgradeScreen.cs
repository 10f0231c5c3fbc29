/*
 * Shows upgrade details for one floor of a tower and lets the player buy ships and assign crew
 * from an embedded ship panel. Stats come from the floor's stored level in the transaction
 * database combined with the tower balancing. The ship panel is a pooled prefab chosen by the
 * floor's maximum ship count, created on the first show and released on the last hide. Buying a
 * ship applies a transaction, deducts credits, refreshes the view, posts a floor upgrade message
 * and pushes a new-ship screen; crew clicks push a crew list screen whose closing refreshes the
 * panel.
 */
using aldetor.balancing;
using aldetor.datatypes;
using aldetor.game;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.ships;
using aldetor.transactions.db;
using aldetor.transactions;
using aldetor.util;
using System;
using UnityEngine;

namespace aldetor.ui.screens
{
    public class FloorUpgradeScreen : IAnimatedScreen, ISanityCheck
    {
        public class Config : ScreenConfig
        {
            public TowerBalancing balancing;
            /// <summary>
            /// Floor id within the tower, used both for balancing lookups and for the stored floor
            /// state.
            /// </summary>
            public int FloorId;
        }

        [Header("UI")]
        [SerializeField, NotNull] SimpleButton ClickCatcher;
        [SerializeField, NotNull] StatefulButton CloseButton;

        [Header("UI-Header")]
        [SerializeField, NotNull] LocalizableText FloorLabel;
        [SerializeField, NotNull] LocalizableText LevelLabel;
        [SerializeField, NotNull] StatefulButton infoButton;
        /// <summary>
        /// Link opened by the info button and checked by DoSanityCheck.
        /// </summary>
        [SerializeField] string infoLink;
        [SerializeField, NotNull] LocalizableText IdleIncome;
        [SerializeField, NotNull] GameObject NonPilotWarning;

        [Header("UI-Stats")]
        [SerializeField, NotNull] LocalizableText CurrentProduction;
        [SerializeField, NotNull] LocalizableText ProductionIncrease;
        [SerializeField, NotNull] LocalizableText CurrentSpeed;
        [SerializeField, NotNull] LocalizableText CurrentSpeedIncrease;
        [SerializeField, NotNull] FloorUpgradeUnlockUI unlockUI;

        [Header("Ships")]
        [SerializeField, NotNull] RectTransform ShipContent;
        [SerializeField, NotNull] FloorUpgradeShipsUI Ship1;
        [SerializeField, NotNull] FloorUpgradeShipsUI Ship2;
        [SerializeField, NotNull] FloorUpgradeShipsUI Ship3;
        [SerializeField, NotNull] FloorUpgradeShipsUI Ship4;

        [Header("Screens")]
        [SerializeField, NotNull] IScreen newShipScreen;
        [SerializeField, NotNull] IScreen crewMemberListScreen;

        Config config;

        static int selectedToogleFactor = 0;

        /// <summary>
        /// Pooled ship panel currently parented under ShipContent, or null when none is set up. Its
        /// lifetime is managed by setupShipUI and cleanupShipUI.
        /// </summary>
        FloorUpgradeShipsUI shipUI;

        public FloorUpgradeScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                // The ship panel is built before the handlers are attached. cleanupShipUI runs
                // first inside it, so any earlier panel is returned to the pool before a new one
                // is taken.
                setupShipUI();

                BackButtonStack.Instance.AddCallback(onBackButton);
                ClickCatcher.Clicked += onClickCatcher;
                CloseButton.Clicked += onCloseButton;
                infoButton.Clicked += onInfoButton;
                CurrencyManager.Instance.CreditsChanged += updateButton;
                unlockUI.OnShow();
            }
            // Refreshed on every show, so returning from the new-ship or crew screens shows
            // current data.
            updateUI();
            updateButton();
        }

        public override void OnHide(bool _lastTime)
        { 
            if(_lastTime)
            {
                // The panel is returned to the pool with its handlers removed, so a later reuse of
                // that pooled object cannot call into this screen.
                cleanupShipUI();
                BackButtonStack.Instance.RemoveCallback(onBackButton);
                ClickCatcher.Clicked -= onClickCatcher;
                CloseButton.Clicked -= onCloseButton;
                infoButton.Clicked -= onInfoButton;
                CurrencyManager.Instance.CreditsChanged -= updateButton;
                unlockUI.OnHide();
            }
        }

        private void onInfoButton(StatefulButton _obj)
        {
            Application.OpenURL(infoLink);
        }

        private void setupShipUI()
        {
            cleanupShipUI();

            if (config == null)
            {
                return;
            }
            FloorBalancing balancing = config.balancing.GetFloor(config.FloorId);

            FloorUpgradeShipsUI prefab = null;

            // Only counts 1 to 4 have a prefab; any other count leaves prefab null, and no ship
            // panel is shown.
            if (balancing.MaxShipCount == 1) prefab = Ship1;
            else if (balancing.MaxShipCount == 2) prefab = Ship2;
            else if (balancing.MaxShipCount == 3) prefab = Ship3;
            else if (balancing.MaxShipCount == 4) prefab = Ship4;

            if (prefab != null)
            {
                GameObject go = PooledObjectManager.Instance.GetObject(prefab);
                // Passing false keeps the pooled object's local layout rather than preserving its
                // world position under the new parent.
                go.transform.SetParent(ShipContent, false);
                shipUI = go.GetComponent<FloorUpgradeShipsUI>();
                shipUI.SetBalancing(config.balancing, config.FloorId);

                shipUI.CrewClicked += onCrewClicked;
                shipUI.BuyShipClicked += onBuyShipClicked;

                shipUI.OnShow();
            }
        }

        private void cleanupShipUI()
        {
            if (shipUI != null)
            {
                shipUI.CrewClicked -= onCrewClicked;
                shipUI.BuyShipClicked -= onBuyShipClicked;

                shipUI.OnHide();
                PooledObjectManager.Instance.ReleaseObject(shipUI);
                shipUI = null;
            }
        }

        private void onBuyShipClicked(int _shipIdx)
        {
            FloorBalancing floorBalancing = config.balancing.GetFloor(config.FloorId);
            TowersTowerFloor transactionFloor = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id).GetFloor(config.FloorId);

            double cost = floorBalancing.GetPurchaseCostForShip(_shipIdx);

            // Both checks must pass or the click is silently ignored: credits must cover the
            // ship's cost, and the floor level must have reached that ship's unlock level.
            if (CurrencyManager.Instance.Credits >= cost)
            {
                if (floorBalancing.GetUnlockLevelForShip(_shipIdx) <= transactionFloor.Level)
                {
                    var now = DateTime.UtcNow;
                    // The post-purchase balance is computed before credits are reduced and is
                    // stored on the transaction. With 500 credits and a cost of 200, it records
                    // 300.
                    double creditsAfter = CurrencyManager.Instance.Credits - cost;
                    // apply purchase
                    BuyShipTransaction t = new BuyShipTransaction(config.balancing.Id, config.FloorId, _shipIdx);
                    t.SetCost(cost, creditsAfter, now);
                    TransactionDBManager.Instance.ApplyTransaction(t);

                    CurrencyManager.Instance.ReduceCredits(cost);

                    // After the stored state changes, the view is refreshed and listeners on the
                    // tower event bus are told that this floor changed.
                    updateUI();
                    notifyUpgrade();

                    NewShipScreen.Config sc = new NewShipScreen.Config();
                    sc.floorBalancing = floorBalancing;
                    // The new-ship screen pops itself on close, returning here.
                    sc.ClosedCallback = () =>
                    {
                        ScreenController.PopScreen();
                    };
                    ScreenController.PushScreen(newShipScreen, sc);
                }
            }
        }

        private void onCrewClicked(int _shipIdx, int _crewIdx)
        {
            if (config == null)
            {
                return;
            }
            {
                var sc = new CrewMemberListScreen.Config();
                sc.balancing = config.balancing;
                sc.floorId = config.FloorId;
                sc.shipIdx = _shipIdx;
                sc.crewIdx = _crewIdx;
                // Closing the crew list pops it and refreshes the ship panel so assignments made
                // there show up. The shipUI null check covers a panel released in the meantime.
                sc.ClosedCallback = () =>
                {
                    ScreenController.PopScreen();
                    if (shipUI != null)
                    {
                        shipUI.UpdateUI();
                    }
                };
                ScreenController.PushScreen(crewMemberListScreen, sc);
            }
        }

        private void updateUI()
        {
            if (config != null)
            {
                FloorLabel.SetText(config.FloorId);

                TowersTower towerTransaction = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
                TowersTowerFloor floorTransaction = towerTransaction.GetFloor(config.FloorId);

                // The level stored for this floor selects the balancing entry whose production
                // rate and time are shown.
                int level = floorTransaction.Level;
                LevelLabel.SetText(level);

                FloorBalancing floorBalacing = config.balancing.GetFloor(config.FloorId);

                FloorBalancingEntry currentFloorBalacing = floorBalacing.GetBalancing(level);
                CurrentProduction.SetText(NumberFormatUtil.DoubleToFormatedString(currentFloorBalacing.ProductionRate));
                CurrentSpeed.SetText(NumberFormatUtil.DoubleToFormatedString(currentFloorBalacing.ProductionTime));

                // At the maximum floor level there is no next entry, so the increase labels are
                // hidden and left unfilled. Below it they show next minus current; for example, a
                // rate of 10 at this level and 12 at the next shows 2.
                ProductionIncrease.gameObject.SetActive(level < config.balancing.MaxFloorLevel);
                CurrentSpeedIncrease.gameObject.SetActive(level < config.balancing.MaxFloorLevel);
                if (level < config.balancing.MaxFloorLevel)
                {
                    FloorBalancingEntry nextFloorBalancing = floorBalacing.GetBalancing(level + 1);
                    ProductionIncrease.SetText(NumberFormatUtil.DoubleToFormatedString(nextFloorBalancing.ProductionRate - currentFloorBalacing.ProductionRate));
                    CurrentSpeedIncrease.SetText(NumberFormatUtil.DoubleToFormatedString(nextFloorBalancing.ProductionTime - currentFloorBalacing.ProductionTime));
                }

                unlockUI.UpdateUI(level, floorBalacing);

                double idlePS = 0;
                // Idle income sums the per-second income of every ship index up to the floor's
                // maximum, as computed by ShipHelper.
                for (int idx = 0; idx < floorBalacing.MaxShipCount; idx++)
                {
                    idlePS += ShipHelper.GetShipIncomePerSecond(config.balancing, config.FloorId, idx);
                }
                IdleIncome.SetText(NumberFormatUtil.DoubleToFormatedString(idlePS));

                // Any bought ship without an assigned crew member swaps the idle income label for
                // the warning. The loop stops at the first such ship.
                bool nonPilots = false;
                for (int idx = 0; idx < floorBalacing.MaxShipCount; idx++)
                {
                    if (floorTransaction.HasBoughtShip(idx) && !floorTransaction.HasAssignedCrewMember(idx))
                    {
                        nonPilots = true;
                        break;
                    }
                }
                NonPilotWarning.SetActive(nonPilots);
                IdleIncome.gameObject.SetActive(!nonPilots);
            }

            // Runs even without a config, so the ship panel is still refreshed.
            updateButton();
            if (shipUI != null)
            {
                shipUI.UpdateUI();
            }
        }

        private void updateButton()
        {
        }

        private void onBackButton()
        {
            onClickCatcher(null);
        }

        private void onClickCatcher(SimpleButton _btn)
        {
            onCloseButton(null);
        }

        private void notifyUpgrade()
        {
            var message = new FloorUpgradeMessage();
            message.towerId = config.balancing.Id;
            message.floorId = config.FloorId;
            // Without a tower context the message is dropped, and the purchase still stands.
            if (TowerContext.Instance != null)
            {
                TowerContext.Instance.EventBus.Notify(message);
            }
        }

        private void onCloseButton(StatefulButton _btn)
        {
            if (config != null)
            {
                config.ClosedCallback();
            }
        }

        private void Update()
        {
            checkFading();
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            // &= evaluates both checks, so problems from each are logged even if the first one
            // fails.
            bool retVal = true;
            retVal &= SanityCheckUtil.checkLink(infoLink, "infoLink", this, _log);
            retVal &= SanityCheckUtil.checkAttributes(this, _log);

            return retVal;
        }
    }
}
