/*
 * Shows the credits earned while idle and lets the player take them or first watch a rewarded ad.
 * A watched ad shows the old amount next to double the amount, and Take reports whether an ad was
 * watched through the config's closed callback. Two blocking flags stop Take while an ad is
 * running and stop further ads after one has been watched. FadeIn and FadeOut are overridden to
 * finish at once.
 */
using aldetor.ads;
using aldetor.game;
using aldetor.util;
using UnityEngine;

namespace aldetor.ui {
public class IdleRewardScreen : IAnimatedScreen {
    [Header("UI")]
    [SerializeField] private LocalizableText OldCredits;
    [SerializeField] private LocalizableText NewCredits;

    [SerializeField] private StatefulButton TakeButton;
    [SerializeField] private StatefulButton WatchButton;

    private Config config;

    /// <summary>
    /// blockTakeButton is set only while an ad is showing; blockAdsButton stays set after a watched
    /// ad; adWatched is the result passed on when the screen closes.
    /// </summary>
    private bool blockTakeButton;
    private bool blockAdsButton;
    private bool adWatched;

    public override void Init(object _data) {
        // Init resets all flags so a screen that is shown again starts unblocked and without a
        // watched ad.
        blockTakeButton = false;
        blockAdsButton = false;
        adWatched = false;
        config = _data as Config;
    }

    public override void OnShow(bool _firstTime) {
        if (_firstTime) {
            BackButtonStack.Instance.AddCallback(onBackButton);
            TakeButton.onClick.AddListener(onTakeButton);
            TakeButton.SetState(true);

            WatchButton.onClick.AddListener(onWatchButton);
            // Starting availability only; Update keeps the button current while ads are not
            // blocked.
            WatchButton.SetState(IronSrcRewardedAdManager.Instance.RewardedAdAvailable);

            if (config != null) {
                // The old amount stays hidden until an ad doubles the reward.
                OldCredits.gameObject.SetActive(false);
                NewCredits.SetText("" + NumberFormatUtil.DoubleToFormatedString(config.credits));
            }
        }
    }

    public override void OnHide(bool _lastTime) {
        if (_lastTime) {
            BackButtonStack.Instance.RemoveCallback(onBackButton);
            TakeButton.onClick.RemoveAllListeners();
            WatchButton.onClick.RemoveAllListeners();
        }
    }

    private void onBackButton() {
        onTakeButton();
    }

    private void onWatchButton() {
        if (blockAdsButton)
            return;

        if (IronSrcRewardedAdManager.Instance.RewardedAdAvailable) {
            // Both buttons are disabled and blocked before the ad starts, so Take and the back
            // button, which routes to onTakeButton, are ignored during the ad.
            TakeButton.SetState(false);
            WatchButton.SetState(false);
            blockAdsButton = true;
            blockTakeButton = true;
            Lifecycle.Instance.SetWatchingAd();
            IronSrcRewardedAdManager.Instance.ShowReardedAd((_watched) => {
                blockTakeButton = false;
                TakeButton.SetState(true);
                // After a watched ad the watch button stays blocked and disabled; a skipped ad
                // unblocks it again.
                blockAdsButton = _watched;
                WatchButton.SetState(!blockAdsButton);

                if (_watched) {
                    adWatched = true;
                    OldCredits.SetText("" + NumberFormatUtil.DoubleToFormatedString(config.credits));
                    OldCredits.gameObject.SetActive(true);
                    // For example, 1500 credits show 1500 as the old amount and 3000 as the new
                    // one; only the display is doubled here.
                    NewCredits.SetText("" + NumberFormatUtil.DoubleToFormatedString(config.credits * 2));
                }
            });
        }
    }

    private void onTakeButton() {
        if (blockTakeButton)
            return;
        if (config != null) {
            // Passes adWatched on to the closed callback; with no config, closing does nothing.
            config.CallClosedCallback(adWatched);
        }
    }

    private void Update() {
        // Skipped while blocked so polling does not re-enable the button during or after an ad.
        if (!blockAdsButton)
            WatchButton.SetState(IronSrcRewardedAdManager.Instance.RewardedAdAvailable);
        checkFading();
    }

    public override void FadeIn(System.Action _callback) {
        // Completes immediately and never plays the inherited fade clips or sounds.
        _callback();
    }

    public override void FadeOut(System.Action _callback) {
        _callback();
    }

    /// <summary>
    /// Its credits field is the amount shown, and the bool type argument carries the adWatched
    /// result.
    /// </summary>
    public class Config : TypedScreenConfig<bool> {
        public double credits;
    }
}
}
