/*
 * Runs the game menu screen with settings toggles, link buttons, support mail, player id and a
 * version line. Handlers are attached on the first show and removed on the last hide, and fast
 * sync mode stays on for that same span. Toggles store their value in LocalSettingsManager and
 * then apply the stored value to audio or the screen sleep timeout. Close, click catcher and back
 * button all end in config.ClosedCallback. Update drives the inherited fade check and rebuilds the
 * version text every frame.
 */
using System;
using aldetor.ads;
using aldetor.datatypes;
using aldetor.firebuild;
using aldetor.game;
using aldetor.brabemex;
using aldetor.sanitycheck;
using aldetor.settings;
using aldetor.sound;
using aldetor.transactions.db;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui {
public class GameMenuScreen : IAnimatedScreen, ISanityCheck {
    [Header("UI")]
    [SerializeField] [NotNull] private Button      clickCatcher;

    [SerializeField] [NotNull] private StatefulButton CloseButton;

    [Header("UI Player")]
    [SerializeField] [NotNull] private LocalizableText playerId;

    [Header("UI Discord")]
    [SerializeField] [NotNull] private StatefulButton discordButton;
    /// <summary>
    /// These URL and address strings are set in the inspector and checked by checkLink in
    /// DoSanityCheck.
    /// </summary>
    [SerializeField]           private string         discordLink;

    [Header("UI Facebook")]
    [SerializeField] [NotNull] private StatefulButton facebookButton;
    [SerializeField]           private string fbAndroidLink;
    [SerializeField]           private string fbIOSLink;
    [SerializeField]           private string fbOtherLink;

    [Header("UI Support")]
    [SerializeField] [NotNull] private StatefulButton supportButton;
    [SerializeField]           private string         email;

    [SerializeField] private string title;

    [Header("UI Settings")]
    [SerializeField] [NotNull] private ToggleButton musicButton;
    [SerializeField] [NotNull] private ToggleButton sfxButton;
    [SerializeField] [NotNull] private ToggleButton sleepModeButton;
    [SerializeField] [NotNull] private ToggleButton textsOnButton;

    [Header("UI ToS")]
    [SerializeField] [NotNull] private StatefulButton tosButton;
    [SerializeField]           private string         tosLink;

    [Header("UI Privacy")]
    [SerializeField] [NotNull] private StatefulButton privacyButton;
    [SerializeField]           private string         privacyLink;

    [Header("UI Version")]
    [SerializeField] [NotNull] private Text versionText;


    private Config config;
    public override void Init(object _data) {
        // The `as` cast yields null for any other data type, and closing then does nothing.
        config = _data as Config;
    }

    public override void OnShow(bool _firstTime) {
        // Wiring only on the first show keeps handlers from stacking when OnShow runs again;
        // OnHide with _lastTime undoes it.
        if (_firstTime) {
            BrabeMexGameDBService.Instance.SetFastSyncMode(true);
            BackButtonStack.Instance.AddCallback(onBackButton);
            clickCatcher.onClick.AddListener(onClickCatcher);

            CloseButton.Clicked += onCloseButton;

            discordButton.Clicked += onDiscordButton;
            facebookButton.Clicked += onFacebookButton;
            supportButton.Clicked += onSupportButton;

            tosButton.Clicked += onTosButton;
            privacyButton.Clicked += onPrivacyButton;

            var settings = LocalSettingsManager.Instance;
            // Each toggle gets its stored state before its handler is attached, so this first sync
            // is not handled as a user change.
            musicButton.SetState(settings.Music);
            musicButton.Toggeled += onMusicButton;

            sfxButton.SetState(settings.SFX);
            sfxButton.Toggeled += onSFXButton;

            sleepModeButton.SetState(settings.SleepMode);
            sleepModeButton.Toggeled += onSleepModeButton;

            textsOnButton.SetState(settings.TextsOn);
            textsOnButton.Toggeled += onTextsOnButton;

            playerId.SetText(BrabeMexUserService.Instance.UserHandle);
        }
    }


    public override void OnHide(bool _lastTime) {
        if (_lastTime) {
            BrabeMexGameDBService.Instance.SetFastSyncMode(false);
            BackButtonStack.Instance.RemoveCallback(onBackButton);
            // RemoveAllListeners also drops any other listener on clickCatcher, not only
            // onClickCatcher.
            clickCatcher.onClick.RemoveAllListeners();
            CloseButton.Clicked -= onCloseButton;

            discordButton.Clicked -= onDiscordButton;
            facebookButton.Clicked -= onFacebookButton;
            supportButton.Clicked -= onSupportButton;

            tosButton.Clicked -= onTosButton;
            privacyButton.Clicked -= onPrivacyButton;

            musicButton.Toggeled -= onMusicButton;
            sfxButton.Toggeled -= onSFXButton;

            sleepModeButton.Toggeled -= onSleepModeButton;
            textsOnButton.Toggeled -= onTextsOnButton;
        }
    }

    private void onTextsOnButton(ToggleButton _btn) {
        LocalSettingsManager.Instance.SetTextsOn(_btn.State);
    }

    private void onSleepModeButton(ToggleButton _btn) {
        var settings = LocalSettingsManager.Instance;
        settings.SetSleepMode(_btn.State);
        // Reads the stored value back after setting it; when sleep mode is off, NeverSleep keeps
        // the display awake.
        if (settings.SleepMode) {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        } else {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    private void onSFXButton(ToggleButton _btn) {
        var settings = LocalSettingsManager.Instance;
        settings.SetSFX(_btn.State);
        // Audio gets the stored setting rather than the raw button state.
        AudioManager.Instance.SetSFX(settings.SFX);
    }

    private void onMusicButton(ToggleButton _btn) {
        var settings = LocalSettingsManager.Instance;
        settings.SetMusic(_btn.State);
        AudioManager.Instance.SetMusic(settings.Music);
    }

    private void onPrivacyButton(StatefulButton _obj) {
        Application.OpenURL(privacyLink);
    }

    private void onTosButton(StatefulButton _obj) {
        Application.OpenURL(tosLink);
    }

    private void onSupportButton(StatefulButton _obj) {
        var subject = Application.productName;
        if (BrabeMexUserService.Instance.HasHandle) {
            subject += " " + BrabeMexUserService.Instance.UserHandle;
        }
        // EscapeURL turns spaces into '+', which a mailto subject would show literally, so they
        // become %20: "My Game abc" becomes "My%20Game%20abc".
        var subjectEnc = WWW.EscapeURL(subject).Replace("+", "%20");
        Application.OpenURL("mailto:" + email + "?subject=" + subjectEnc);
    }

    private void onFacebookButton(StatefulButton _obj) {
        // The platform-specific links are used only when the app is detected; otherwise
        // fbOtherLink is opened on every platform.
        if (FBHelper.IsFBAppInstalled()) {
            if (Application.platform == RuntimePlatform.Android) {
                Application.OpenURL(fbAndroidLink);
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                Application.OpenURL(fbIOSLink);
            } else {
                Application.OpenURL(fbOtherLink);
            }
        } else {
            Application.OpenURL(fbOtherLink);
        }
    }

    private void onDiscordButton(StatefulButton _obj) {
        Application.OpenURL(discordLink);
    }

    private void onCloseButton(StatefulButton _obj) {
        if (config != null) {
            config.ClosedCallback();
        }
    }

    private void onClickCatcher() {
        // Both the click catcher and the back button end here with a null button, which
        // onCloseButton ignores.
        onCloseButton(null);
    }

    private void onBackButton() {
        onClickCatcher();
    }

    public class Config : ScreenConfig {
    }

    private void Update() {
        // The base class fires fade callbacks only from checkFading, so this screen has to call it
        // each frame.
        checkFading();
        updateVersionText();
    }

    private void updateVersionText() {
        // Formed as "v", the app version, " - ", the build hash, a space and the latest live
        // transaction number.
        versionText.text = "v" + Application.version + " - " + ClientBuildConfigManager.Instance.BuildHash + " " + TransactionDBManager.Instance.LatestLiveTransaction;
        if (BrabeMexGameDBService.Instance.HasReceivedLastServerTransaction) {
            // Shows local minus server transaction count: local 120 and server 117 give "(Not
            // synced: 3)". It shows "(Connecting...)" until the last server transaction has been
            // received.
            versionText.text += " (Not synced: " + (TransactionDBManager.Instance.LatestLiveTransaction - BrabeMexGameDBService.Instance.LastServerTransaction) + ")";
        } else {
            versionText.text += " (Connecting...)";
        }
    }


    public bool DoSanityCheck(ISanityCheckLogger _log) {
        var result = true;
        // The &= operator still evaluates every check after one has failed, so each problem gets
        // logged.
        result &= SanityCheckUtil.checkAttributes(this, _log);
        result &= SanityCheckUtil.checkLink(discordLink, "discordLink", this, _log);
        result &= SanityCheckUtil.checkLink(fbAndroidLink, "fbAndroidLink", this, _log);
        result &= SanityCheckUtil.checkLink(fbIOSLink, "fbIOSLink", this, _log);
        result &= SanityCheckUtil.checkLink(fbOtherLink, "fbOtherLink", this, _log);
        result &= SanityCheckUtil.checkLink(email, "email", this, _log);
        result &= SanityCheckUtil.checkLink(tosLink, "tosLink", this, _log);
        result &= SanityCheckUtil.checkLink(privacyLink, "privacyLink", this, _log);
        return result;
    }
}
}
