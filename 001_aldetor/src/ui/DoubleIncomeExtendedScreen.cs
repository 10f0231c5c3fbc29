/*
 * Shows the boost time just granted, formatted in long form from the config timespan each time the
 * screen is shown. It closes through the config callback when the claim button or back button is
 * pressed. Handlers are attached on the first show and detached on the last hide, and
 * DoSanityCheck relies entirely on the attribute check.
 */
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.util;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class DoubleIncomeExtendedScreen : IAnimatedScreen, ISanityCheck
    {
        public class Config : ScreenConfig
        {
            public TimeSpan timespan;
        }

        [Header("UI")]
        [SerializeField, NotNull] public LocalizableText timer;
        [SerializeField, NotNull] public StatefulButton ClaimButton;

        Config config;

        public DoubleIncomeExtendedScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(onBackButton);
                ClaimButton.Clicked += onClaimButton;
            }
            // Without a config the timer keeps whatever text it had, and the claim button then
            // does nothing.
            if (config != null)
            {
                timer.SetText(NumberFormatUtil.TimespanToLongFormatedString(config.timespan));
            }
        }

        public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(onBackButton);
                ClaimButton.Clicked -= onClaimButton;
            }
        }

        private void onClaimButton(StatefulButton _obj)
        {
            if (config != null)
            {
                config.CallClosedCallback();
            }
        }

        private void onBackButton()
        {
            // Back behaves exactly like claiming, passing no sender since the handler ignores it.
            onClaimButton(null);
        }

        private void Update()
        {
            checkFading();
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}
