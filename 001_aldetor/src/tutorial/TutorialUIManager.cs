/*
 * Gates button presses and drives the visibility and highlighting of interface elements by id. A
 * single lazily created instance hooks every button known to UIManager to a check. It also hooks
 * each button registered later. While blocking is on, that check passes only ids on the allow
 * list. Each hide, show, highlight or unhighlight call first records the wanted state for the id,
 * then applies it to the elements currently registered under that id. When a new element
 * registers, any recorded state for its id is replayed on it.
 */
using System;
using System.Collections.Generic;
using aldetor.ui;

namespace aldetor.tutorial 
{
    public class TutorialUIManager
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor reads UIManager.Instance, so
        /// UIManager must be reachable at that point.
        /// </summary>
        private static TutorialUIManager instance;
        public static TutorialUIManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new TutorialUIManager();
                }
                return instance;
            }
        }

        private bool blockButtons = false;
        /// <summary>
        /// The set survives UnblockButtons and is emptied only by BlockButtons.
        /// </summary>
        private HashSet<string> allowedButtons = new HashSet<string>();
        /// <summary>
        /// Holds the last requested state per id, even when no element with that id exists yet, so
        /// onUIRegistered can replay it.
        /// </summary>
        private Dictionary<string, UIState> uiStates = new Dictionary<string, UIState>();

        public TutorialUIManager()
        {
            // Hooks only buttons that already exist; onButtonRegistered covers buttons registered
            // afterwards.
            var buttons = UIManager.Instance.GetButtons();
            for(int i = 0; i < buttons.Count; i++)
            {
                buttons[i].SetCheckDelegate(checkButtons);
            }

            UIManager.Instance.UIRegistered += onUIRegistered;
            UIManager.Instance.ButtonRegistered += onButtonRegistered;
        }

        private bool checkButtons(IButton _button)
        {
            if(blockButtons)
            {
                return allowedButtons.Contains(_button.InterfaceId);
            }
            else
            {
                return true;
            }
        }

        public void BlockButtons()
        {
            blockButtons = true;
            // Because the set is cleared here, AllowButton calls must come after BlockButtons, or
            // their ids are dropped.
            allowedButtons.Clear();
        }

        public void AllowButton(string _interfaceId)
        {
            allowedButtons.Add(_interfaceId);
        }

        public void UnblockButtons()
        {
            blockButtons = false;
        }

        private void onButtonRegistered(IButton _button)
        {
            _button.SetCheckDelegate(checkButtons);
        }

        public void HideUI(string _id)
        {
            // A new entry starts from the UIState defaults (visible, not highlighted), so hiding
            // an id that was never touched also records it as unhighlighted.
            if(!uiStates.ContainsKey(_id))
            {
                uiStates.Add(_id, new UIState());
            }
            uiStates[_id].visible = false;

            var uiObjects = UIManager.Instance.GetUIObjects(_id);
            // GetUIObjects may return null; the state is still stored for elements that register
            // later.
            if(uiObjects != null)
            {
                for(int i = 0; i < uiObjects.Count; i++)
                {
                    uiObjects[i].HideUI();
                }
            }
        }

        public void ShowUI(string _id)
        {
            if(!uiStates.ContainsKey(_id))
            {
                uiStates.Add(_id, new UIState());
            }
            uiStates[_id].visible = true;

            var uiObjects = UIManager.Instance.GetUIObjects(_id);
            if(uiObjects != null)
            {
                for(int i = 0; i < uiObjects.Count; i++)
                {
                    uiObjects[i].ShowUI();
                }
            }
        }

        public void HighlightUI(string _id)
        {
            if(!uiStates.ContainsKey(_id))
            {
                uiStates.Add(_id, new UIState());
            }
            uiStates[_id].highlighted = true;

            var uiObjects = UIManager.Instance.GetUIObjects(_id);
            if(uiObjects != null)
            {
                for(int i = 0; i < uiObjects.Count; i++)
                {
                    uiObjects[i].EnableHighlight();
                }
            }
        }

        public void UnhighlightUI(string _id)
        {
            if(!uiStates.ContainsKey(_id))
            {
                uiStates.Add(_id, new UIState());
            }
            uiStates[_id].highlighted = false;

            var uiObjects = UIManager.Instance.GetUIObjects(_id);
            if(uiObjects != null)
            {
                for(int i = 0; i < uiObjects.Count; i++)
                {
                    uiObjects[i].DisableHighlight();
                }
            }
        }

        private void onUIRegistered(IHighlightableUI _ui)
        {
            string id = _ui.InterfaceId;
            // Ids never passed to the four public methods are left as the element set itself.
            if(uiStates.ContainsKey(id))
            {
                // Both fields are always applied. For example, after only HideUI("x"), a newly
                // registered "x" gets HideUI and DisableHighlight.
                var state = uiStates[id];
                if(state.visible)
                {
                    _ui.ShowUI();
                }
                else
                {
                    _ui.HideUI();
                }

                if(state.highlighted)
                {
                    _ui.EnableHighlight();
                }
                else
                {
                    _ui.DisableHighlight();
                }
            }
        }

        public class UIState
        {
            public bool highlighted = false;
            public bool visible = true;
        }
    }
}
