/*
 * Announces an unlocked floor crew. On every show, both the header and description texts are set
 * from the config floor id, and the button or back button fires the config closed callback.
 * Listeners are added on the first show and removed on the last hide, each frame runs the
 * inherited fade check, and DoSanityCheck only checks attributes.
 */
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.util;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class FloorCrewUnlockedScreen : IAnimatedScreen, ISanityCheck
    {
        public class Config : ScreenConfig
        {
            /// <summary>
            /// Id of the floor shown, passed as-is to both localized texts.
            /// </summary>
            public int floorId;
        }

        [Header("UI")]
        [SerializeField, NotNull] private LocalizableText header;
        [SerializeField, NotNull] private LocalizableText description;

        [SerializeField, NotNull] private StatefulButton button;

        Config config;

        public FloorCrewUnlockedScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(onBackButton);
                button.onClick.AddListener(onButton);
            }

            // Set on every show, not only the first, so a reused screen reflects the current
            // config's floor.
            if (config != null)
            {
                header.SetText(config.floorId);
                description.SetText(config.floorId);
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

        private void onBackButton()
        {
            onButton();
        }

        private void onButton()
        {
            if (config != null)
            {
                config.CallClosedCallback();
            }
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
