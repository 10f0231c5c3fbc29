/*
 * Shows a cheat's name together with the string the cheat returned. Config carries both texts and
 * a closed callback that takes no arguments. OK, a tap outside and the system back button all lead
 * to the same close, which invokes that callback when a config was supplied. Listeners are added
 * on first show and removed on last hide.
 */
using System;
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.ui;
using aldetor.util;

using UnityEngine;
using UnityEngine.UI;

namespace aldetor.cheats
{
    public class CheatResultScreen : IScreen, ISanityCheck
    {
        // Inspector variables
        [SerializeField, NotNull] private Text Name;
        [SerializeField, NotNull] private Text Result;
        [SerializeField, NotNull] private Button OKButton;
        [SerializeField, NotNull] private Button ClickCatcher;

        // Private members
        private Config config;

        /// <summary>
        /// When _data is not a Config, config stays null; the texts keep their defaults and closing
        /// does nothing.
        /// </summary>
        public override void Init(object _data)
        {
            this.config = _data as Config;
        }

		/// <summary>
		/// Is called on first appearance. Please register for input events in this function
		/// </summary>
		public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                if (this.config != null)
                {
                    this.Name.text = this.config.Name;
                    this.Result.text = this.config.Result;
                }

                // These listeners are paired with the removals in OnHide on last hide.
                BackButtonStack.Instance.AddCallback(this.onBackButton);
                this.ClickCatcher.onClick.AddListener(this.onClickCatcher);
                this.OKButton.onClick.AddListener(this.onCloseButton);
            }
        }

		/// <summary>
		/// Is called on final hide. Please unregister from broadcasts here.
		/// </summary>
		public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(this.onBackButton);
                this.ClickCatcher.onClick.RemoveAllListeners();
                this.OKButton.onClick.RemoveAllListeners();
            }
        }
        
        private void onBackButton()
        {
            this.onClickCatcher();
        }

        private void onCloseButton()
        {
            if (this.config != null)
            {
                this.config.CallClosedCallback();
            }
        }

        /// <summary>
        /// There is nothing to confirm here, so a tap outside closes the screen just as OK does.
        /// </summary>
        private void onClickCatcher()
        {
            this.onCloseButton();
        }

        public override void FadeIn(Action _callback)
        {
            // No animation in this example, just call callback
            _callback();
        }

        public override void FadeOut(Action _callback)
        {
            // No animation in this example, just call callback
            _callback();
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        /// <summary>
        /// Holds plain strings that are copied into the Name and Result texts on first show.
        /// </summary>
        public class Config : ScreenConfig
        {
            public string Name;
            public string Result;
        }
    }
}
