/*
 * Shows a one-button screen whose button and the hardware back button both fire the closed
 * callback of the config passed to Init. Listeners are attached on the first show and removed on
 * the last hide, and each frame runs the inherited fade check.
 */
using aldetor.datatypes;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class DSGVODeclinedScreen : IAnimatedScreen
    {
        public class Config : ScreenConfig
        {
        }

        [Header("UI")]
        [SerializeField, NotNull] StatefulButton button;

        Config config;

        public DSGVODeclinedScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            // Registering only on the first show keeps repeated shows from stacking duplicate
            // listeners on the back stack and the button.
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(onBackButton);
                button.onClick.AddListener(onButton);
            }
        }

        public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(onBackButton);
                button.onClick.RemoveAllListeners();
            }
        }

        private void onButton()
        {
            if (config != null)
            {
                config.CallClosedCallback();
            }
        }

        private void onBackButton()
        {
            onButton();
        }

        private void Update()
        {
            checkFading();
        }
    }
}
