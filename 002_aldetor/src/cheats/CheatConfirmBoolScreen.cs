/*
 * A modal screen that asks the user to switch a boolean cheat on or off. Init receives a Config
 * that carries the CheatCategory and a typed closed callback. On first show the screen fills in
 * the category's name and description and wires up its buttons and the back button; on last hide
 * it removes those listeners. Enable and Disable send a valid answer with the chosen value through
 * the callback. The back button and the click catcher send an invalid answer, which CheatScreen
 * treats as a cancel. Fades finish immediately.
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

    public class CheatConfirmBoolScreen : IScreen, ISanityCheck
    {
        // Inspector variables
        [SerializeField, NotNull] private Text Name;
        [SerializeField, NotNull] private Text Description;
        [SerializeField, NotNull] private Button ClickCatcher;
        [SerializeField, NotNull] private Button EnableButton;
        [SerializeField, NotNull] private Button DisableButton;

        // Private members
        private Config config;

        /// <summary>
        /// When _data is not a Config, the `as` cast leaves config null. Every handler checks for
        /// that, so the screen then shows its default text and its buttons do nothing.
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
                    this.Name.text = this.config.category.Name;
                    this.Description.text = this.config.category.Description;
                }

                // Listeners are added only on first show, and OnHide removes them only on last
                // hide. Keeping these in step stops handlers from being added twice when the
                // screen is shown again.
                BackButtonStack.Instance.AddCallback(this.onBackButton);
                this.ClickCatcher.onClick.AddListener(this.onClickCatcher);
                this.EnableButton.onClick.AddListener(this.onEnable);
                this.DisableButton.onClick.AddListener(this.onDisable);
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
                this.EnableButton.onClick.RemoveAllListeners();
                this.DisableButton.onClick.RemoveAllListeners();
            }
        }
        
        /// <summary>
        /// The system back button counts as a cancel, the same as a tap outside the dialog.
        /// </summary>
        private void onBackButton()
        {
            this.onClickCatcher();
        }
        
        private void onDisable()
        {
            if (this.config != null)
            {
                CheatConfirmBoolAnswer answer = new CheatConfirmBoolAnswer();
                answer.Valid = true;
                answer.Answer = false;
                this.config.CallClosedCallback(answer);
            }
        }

        private void onEnable()
        {
            if (this.config != null)
            {
                CheatConfirmBoolAnswer answer = new CheatConfirmBoolAnswer();
                answer.Valid = true;
                answer.Answer = true;
                this.config.CallClosedCallback(answer);
            }
        }

        /// <summary>
        /// Answer is left at false here. Valid set to false marks a cancel, so receivers must test
        /// Valid before they read Answer.
        /// </summary>
        private void onClickCatcher()
        {
            if (this.config != null)
            {
                CheatConfirmBoolAnswer answer = new CheatConfirmBoolAnswer();
                answer.Valid = false;
                this.config.CallClosedCallback(answer);
            }
        }

        /// <summary>
        /// The callback runs synchronously, so the screen system moves on in the same call.
        /// </summary>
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
        /// Carries the category to display. Its ClosedCallback receives a CheatConfirmBoolAnswer.
        /// </summary>
        public class Config : TypedScreenConfig<CheatConfirmBoolAnswer>
        {
            public CheatCategory category;
        }

        /// <summary>
        /// Answer has meaning only when Valid is true.
        /// </summary>
        public class CheatConfirmBoolAnswer
        {
            public bool Valid;
            public bool Answer;
        }
    }
}
