/*
 * Presents an accept/decline choice and reports it as a bool through the typed closed callback:
 * accept passes true, while decline and the back button pass false. A third button opens the
 * configured privacy policy link in the system browser. Listeners are registered on the first show
 * and removed on the last hide, and DoSanityCheck validates the inspector-set link alongside the
 * attribute checks.
 */
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.util;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.ui
{
    public class DSGVOScreen : IAnimatedScreen, ISanityCheck
    {
        public class Config : TypedScreenConfig<bool>
        {
        }

        [Header("UI")]
        [SerializeField, NotNull] StatefulButton PrivacyPolicyButton;
        [SerializeField] string ENPrivacyPolicyLink;
        [SerializeField, NotNull] StatefulButton DeclineButton;
        [SerializeField, NotNull] StatefulButton AcceptButton;

        Config config;

        public DSGVOScreen() { }

        public override void Init(object _data)
        {
            config = _data as Config;
        }

        public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(onBackButton);

                PrivacyPolicyButton.onClick.AddListener(onPrivacyPolicy);
                AcceptButton.onClick.AddListener(onAccept);
                DeclineButton.onClick.AddListener(onDecline);
            }
        }

        public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(onBackButton);

                PrivacyPolicyButton.onClick.RemoveAllListeners();
                AcceptButton.onClick.RemoveAllListeners();
                DeclineButton.onClick.RemoveAllListeners();
            }
        }

        private void onDecline()
        {
            if (config != null)
            {
                config.CallClosedCallback(false);
            }
        }

        private void onAccept()
        {
            if (config != null)
            {
                config.CallClosedCallback(true);
            }
        }

        private void onPrivacyPolicy()
        {
            Application.OpenURL(ENPrivacyPolicyLink);
        }

        /// <summary>
        /// Back counts as declining, so leaving the screen this way never reports acceptance.
        /// </summary>
        private void onBackButton()
        {
            onDecline();
        }

        private void Update()
        {
            checkFading();
        }

        /// <summary>
        /// Returns false if the attribute check fails or if the link is empty or contains a space,
        /// and logs each problem it finds. For example, a link with a space passes the empty check
        /// but fails the second one.
        /// </summary>
        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            bool retVal = true;
            // The &= form keeps a failure from this check, because the link checks below can only
            // set the result to false, never back to true.
            retVal &= SanityCheckUtil.checkAttributes(this, _log);
            if (string.IsNullOrEmpty(ENPrivacyPolicyLink))
            {
                retVal = false;
                _log.Log("ENPrivacyPolicyLink is empty.", this);
            }
            else if (ENPrivacyPolicyLink.Contains(" "))
            {
                retVal = false;
                _log.Log("ENPrivacyPolicyLink contains spaces.", this);
            }

            return retVal;
        }
    }
}
