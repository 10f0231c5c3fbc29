/*
 * Offers a rewarded ad that grants or extends a double-income boost on one tower, capped at a
 * maximum total duration set in the tower balancing. Each frame refreshes the texts, countdown and
 * progress bar from the stored boost, and enables the watch button only while an ad is available
 * and none is running. After a watched ad, the boost is added or extended through the transaction
 * database, and a reward screen showing the granted time is pushed. Close, back and the
 * full-screen click catcher all fire the closed callback.
 */
using aldetor.ads;
using aldetor.datatypes;
using aldetor.transactions.db;
using aldetor.transactions;
using aldetor.util;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class DoubleIncomeBoostScreen : IAnimatedScreen
    {
        public class Config : ScreenConfig
        {
            /// <summary>
            /// Tower balancing that supplies the tower id and the boost step and cap durations used
            /// throughout.
            /// </summary>
            public balancing.TowerBalancing balancing;
        }

        [Header("UI")]
        [SerializeField, NotNull] Button ClickCatcher;
        [SerializeField, NotNull] StatefulButton CloseButton;

        [Header("Texts")]
        [SerializeField, NotNull] GameObject FirstText;
        [SerializeField, NotNull] GameObject AdditionalText;
        [SerializeField, NotNull] LocalizableText AdditionalTimerText;

        [Header("Ads")]
        [SerializeField, NotNull] LocalizableText Timer;
        [SerializeField, NotNull] SimpleProgressBar ProgressBar;
        [SerializeField, NotNull] StatefulButton WatchButton;
        [SerializeField, NotNull] GameObject AdAvailable;
        [SerializeField, NotNull] GameObject AdUnavailable;

        [Header("Screens")]
        [SerializeField, NotNull] IScreen rewardScreen;

        Config config;
        /// <summary>
        /// Guards against starting a second ad while one is showing. It is cleared only in the ad
        /// result callback, whether or not the ad was watched.
        /// </summary>
        bool isWatchingAd = false;

        public DoubleIncomeBoostScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(onBackButton);
                ClickCatcher.onClick.AddListener(onClickCatcher);
                CloseButton.Clicked += onCloseButton;
                WatchButton.Clicked += onWatchButton;
            }
            // Refreshed on every show, not only the first, so a reopened screen starts from the
            // current boost and ad state.
            updateButtons();
            updateUI();
        }

        public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(onBackButton);
                ClickCatcher.onClick.RemoveAllListeners();
                CloseButton.Clicked -= onCloseButton;
                WatchButton.Clicked -= onWatchButton;
            }
        }

        private void onCloseButton(StatefulButton _obj)
        {
            if (config != null)
            {
                config.CallClosedCallback();
            }
        }

        private void onClickCatcher()
        {
            onCloseButton(null);
        }

        private void onBackButton()
        {
            onClickCatcher();
        }

        private void onWatchButton(StatefulButton _obj)
        {
            if (config == null)
            {
                return;
            }
            if (isWatchingAd)
            {
                return;
            }
            isWatchingAd = true;
            IronSrcRewardedAdManager.Instance.ShowReardedAd(_watched =>
            {
                // Rewards are granted only for a watched ad; a skipped or failed ad just releases
                // the guard below.
                if (_watched)
                {
                    AppsFlyer.trackRichEvent("ad_watched", new System.Collections.Generic.Dictionary<string, string>());
                    DoubleIncomeExtendedScreen.Config extendedConfig = new DoubleIncomeExtendedScreen.Config();
                    extendedConfig.timespan = config.balancing.DoubleIncomeAdBoost;

                    DateTime now = DateTime.UtcNow;
                    TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
                    var boost = tower.Boosts.GetBoost(TowersTowerBoosts.TowerBoostType.DoubleIncome);
                    // An expired boost still stored on the tower is removed first, so the code
                    // below treats it as absent and adds a fresh boost of one full step.
                    if (boost != null && !boost.IsActive(now))
                    {
                        // remove the old boost
                        TransactionDBManager.Instance.ApplyTransaction(new RemoveTowerBoostTransaction(config.balancing.Id, TowersTowerBoosts.TowerBoostType.DoubleIncome));
                        boost = null;
                    }

                    if (boost == null)
                    {
                        // add a new boost
                        TransactionDBManager.Instance.ApplyTransaction(new AddTowerBoostTransaction(config.balancing.Id, TowersTowerBoosts.TowerBoostType.DoubleIncome, now, config.balancing.DoubleIncomeAdBoost));
                    }
                    else
                    {
                        TimeSpan remainingTime = boost.EndTime.Subtract(now);
                        TimeSpan adBoost = config.balancing.DoubleIncomeAdBoost;
                        // The extension is capped at the max. With a 4 h step, an 8 h max and 5 h
                        // remaining, 5+4=9 h exceeds 8 h, so only 8-5=3 h is added and the reward
                        // screen shows 3 h.
                        if (remainingTime.Add(config.balancing.DoubleIncomeAdBoost).Ticks > config.balancing.DoubleIncomeAdBoostMax.Ticks)
                        {
                            adBoost = config.balancing.DoubleIncomeAdBoostMax.Subtract(remainingTime);
                        }
                        extendedConfig.timespan = adBoost;
                        TransactionDBManager.Instance.ApplyTransaction(new ExtendTowerBoostTransaction(config.balancing.Id, TowersTowerBoosts.TowerBoostType.DoubleIncome, adBoost));
                    }
                    // The reward screen pops itself when closed, returning to this screen.
                    extendedConfig.ClosedCallback = () =>
                    {
                        ScreenController.PopScreen();
                    };

                    // show the popup 
                    ScreenController.PushScreen(rewardScreen, extendedConfig);
                }
                isWatchingAd = false;
            });
        }

        private void updateButtons()
        {
            bool adAvailable = IronSrcRewardedAdManager.Instance.RewardedAdAvailable;
            // The watch button stays disabled while an ad is in progress, even if another ad is
            // available.
            WatchButton.SetState(adAvailable && !isWatchingAd);

            AdAvailable.SetActive(adAvailable);
            AdUnavailable.SetActive(!adAvailable);
        }

        private void updateUI()
        {
            DateTime now = DateTime.UtcNow;
            TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(config.balancing.Id);
            var boost = tower.Boosts.GetBoost(TowersTowerBoosts.TowerBoostType.DoubleIncome);
            // This is the same expiry cleanup as after an ad, here run every frame, so the
            // displayed state follows the stored boost.
            if (boost != null && !boost.IsActive(now))
            {
                // remove the old boost
                TransactionDBManager.Instance.ApplyTransaction(new RemoveTowerBoostTransaction(config.balancing.Id, TowersTowerBoosts.TowerBoostType.DoubleIncome));
                boost = null;
            }
            TimeSpan remainingTime = TimeSpan.FromSeconds(0);
            if (boost != null)
            {
                remainingTime = boost.EndTime.Subtract(now);
            }
            
            // There are three states. With no boost, the first-time text shows. If the remaining
            // time is at or below max minus one step (with a 4 h step and 8 h max, up to 4 h), a
            // full step still fits and the additional text shows. Otherwise only part of a step
            // fits and that amount is shown; for example, 6 h remaining gives 8-6=2 h.
            if(remainingTime.TotalSeconds == 0)
            {
                FirstText.SetActive(true);
                AdditionalText.SetActive(false);
                AdditionalTimerText.gameObject.SetActive(false);
            }
            else if (remainingTime.TotalSeconds <= config.balancing.DoubleIncomeAdBoostMax.TotalSeconds - config.balancing.DoubleIncomeAdBoost.TotalSeconds)
            {
                FirstText.SetActive(false);
                AdditionalText.SetActive(true);
                AdditionalTimerText.gameObject.SetActive(false);
            }
            else
            {
                FirstText.SetActive(false);
                AdditionalText.SetActive(false);
                AdditionalTimerText.gameObject.SetActive(true);
                TimeSpan remainingAdTime = config.balancing.DoubleIncomeAdBoostMax.Subtract(remainingTime);
                AdditionalTimerText.SetText(NumberFormatUtil.TimespanToLongFormatedString(remainingAdTime));
            }

            Timer.SetText(NumberFormatUtil.TimespanToShortFormatedString(remainingTime));
            // Progress is the remaining time, first rounded up to whole seconds, divided by the
            // max. For example, 2 h remaining of an 8 h max gives 7200/28800 = 0.25.
            double rest = Math.Ceiling(remainingTime.TotalSeconds) / config.balancing.DoubleIncomeAdBoostMax.TotalSeconds;
            ProgressBar.SetProgress((float)rest);
        }

        private void Update()
        {
            // Runs every frame, so the countdown, texts and button state track the clock and ad
            // availability without needing events.
            checkFading();
            updateUI();
            updateButtons();
        }
    }
}
