/*
 * A browsable cheat menu built from CheatManager's current category. On first show it resets
 * CheatManager and fills Content with pooled CheatEntryUI rows, one for each child. Clicking a row
 * that has children moves into it and rebuilds the rows. A row with a void or bool action pushes
 * the matching confirm screen, runs the cheat if the user confirms, then pushes a result screen
 * showing the returned string. The back button moves up to the parent category, while the system
 * back button and the click catcher close the whole screen through the config callback. Rows go
 * back to the pool before each rebuild and on last hide.
 */
using System;
using System.Collections.Generic;

using aldetor.datatypes;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.ui;
using aldetor.util;

using UnityEngine;
using UnityEngine.UI;

namespace aldetor.cheats
{
    public class CheatScreen : IScreen, ISanityCheck
    {
        // Members from inspector
        [SerializeField, NotNull] private Button ClickCatcher;
        [SerializeField, NotNull] private Text Name;
        [SerializeField, NotNull] private Button BackButton;
        [SerializeField, NotNull] private RectTransform Content;
        [SerializeField, NotNull] private CheatEntryUI EntryPrefab;

        [Header("Screens"),SerializeField, NotNull] private CheatConfirmVoidScreen confirmVoid;
        [SerializeField, NotNull] private CheatConfirmBoolScreen confirmBool;
        [SerializeField, NotNull] private CheatResultScreen resultScreen;
        
        // Private members
        private Config config;
        /// <summary>
        /// Tracks the live rows so they can be unsubscribed and returned to the pool later.
        /// </summary>
        private List<CheatEntryUI> entries = new List<CheatEntryUI>();

        public override void Init(object _data)
        {
            this.config = _data as Config;
        }

        /// <summary>
        /// Unsubscribing before release means a row reused from the pool elsewhere cannot call back
        /// into this screen.
        /// </summary>
        private void cleanupEntries()
        {
            for (int i = 0; i < this.entries.Count; ++i)
            {
                this.entries[i].Clicked -= this.onEntryClicked;
                this.entries[i].OnHide();
                PooledObjectManager.Instance.ReleaseObject(entries[i]);
            }
            this.entries.Clear();
        }

        /// <summary>
        /// Rebuilds everything from scratch. The old rows are released first, so rows from the
        /// previous category do not remain or appear twice.
        /// </summary>
        private void updateEntries()
        {
            this.cleanupEntries();

            var category = CheatManager.Instance.CurrentCategory;
            this.Name.text = category.Name;

            for (int i = 0; i < category.EntryCount; ++i)
            {
                var entry = category.GetEntry(i);

                var obj = PooledObjectManager.Instance.GetObject(this.EntryPrefab);
                // worldPositionStays set to false keeps the prefab's local layout under Content.
                obj.transform.SetParent(this.Content, false);

                var entryUI = obj.GetComponent<CheatEntryUI>();
                entryUI.SetContext(entry);
                entryUI.Clicked += this.onEntryClicked;
                entryUI.OnShow();

                this.entries.Add(entryUI);
            }
        }

        /// <summary>
        /// The checks do not exclude one another. A category with both children and an action moves
        /// into its children and also opens a confirm screen.
        /// </summary>
        private void onEntryClicked(CheatCategory _category)
        {
            if (_category.EntryCount > 0)
            {
                CheatManager.Instance.ChooseCategory(_category);
                this.updateEntries();
            }

            // Void Function
            if (_category.IsVoidFunction)
            {
                CheatConfirmVoidScreen.Config cfg = new CheatConfirmVoidScreen.Config();
                cfg.category = _category;
                cfg.ClosedCallback = (bool _ok) =>
                {
                    // The confirm screen is popped first, so the result screen takes its place on
                    // the stack instead of sitting on top of it.
                    ScreenController.PopScreen(null);

                    if (_ok)
                    {
                        this.showResult(_category, _category.Call());
                    }
                };

                ScreenController.PushScreen(this.confirmVoid, cfg);
            }
            else if (_category.IsBoolFunction)
            {
                CheatConfirmBoolScreen.Config cfg = new CheatConfirmBoolScreen.Config();
                cfg.category = _category;
                cfg.ClosedCallback = (CheatConfirmBoolScreen.CheatConfirmBoolAnswer _answer) =>
                {
                    ScreenController.PopScreen(null);

                    // An invalid answer comes from back or a tap outside; the cheat is not called
                    // then.
                    if (_answer.Valid)
                    {
                        this.showResult(_category, _category.Call(_answer.Answer));
                    }
                };

                ScreenController.PushScreen(this.confirmBool, cfg);
            }

        }

        /// <summary>
        /// The result screen's own callback pops it, which returns the user to the menu.
        /// </summary>
        private void showResult(CheatCategory _category, string _result)
        {
            CheatResultScreen.Config cfg = new CheatResultScreen.Config();
            cfg.Name = _category.Name;
            cfg.Result = _result;
            cfg.ClosedCallback = () =>
            {
                ScreenController.PopScreen(null);
            };

            ScreenController.PushScreen(this.resultScreen, cfg);
        }
        
		/// <summary>
		/// Is called on first appearance. Please register for input events in this function
		/// </summary>
		public override void OnShow(bool _firstTime)
        {
            if (_firstTime)
            {
                BackButtonStack.Instance.AddCallback(this.onSystemBackButton);
                this.ClickCatcher.onClick.AddListener(this.onClickCatcher);
                this.BackButton.onClick.AddListener(this.onBackButton);

                // CheatManager is reset before the first build, so the rows reflect the category
                // it holds after that reset.
                CheatManager.Instance.Reset();
                this.updateEntries();
            }
        }

		/// <summary>
		/// Is called on final hide. Please unregister from broadcasts here.
		/// </summary>
		public override void OnHide(bool _lastTime)
        {
            if (_lastTime)
            {
                BackButtonStack.Instance.RemoveCallback(this.onSystemBackButton);
                this.ClickCatcher.onClick.RemoveAllListeners();
                this.BackButton.onClick.RemoveAllListeners();

                this.cleanupEntries();
            }
        }
        
        private void onSystemBackButton()
        {
            this.onClickCatcher();
        }

        /// <summary>
        /// At a category whose Parent is null the button does nothing; leaving the screen happens
        /// through the system back button or the click catcher.
        /// </summary>
        private void onBackButton()
        {
            CheatCategory category = CheatManager.Instance.CurrentCategory;
            if (category.Parent != null)
            {
                CheatManager.Instance.ChooseCategory(category.Parent);
                this.updateEntries();
            }
        }

        /// <summary>
        /// When no Config was passed, nothing can close the screen from here.
        /// </summary>
        private void onClickCatcher()
        {
            if (this.config != null)
            {
                this.config.CallClosedCallback();
            }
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

        public class Config : ScreenConfig
        {
        }
    }
}
