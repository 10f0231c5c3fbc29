/*
 * Instance lazily creates a shared registry that maps each interface id to the UI objects
 * registered under it, and raises events when objects join or leave and when a button click is
 * reported. RegisterUI and UnregisterUI change the map and fire the matching events. IsRegistered,
 * IsVisible, GetUIObjects and GetButtons read it by id. Several objects may share one id, but the
 * same object is stored only once per id. A null id is filed under the empty string on both
 * register and unregister, so the two stay consistent.
 */
using System.Collections.Generic;
using aldetor.ui;
using System;

using aldetor.logging;

namespace aldetor.tutorial
{
    public class UIManager
    {
        private static UIManager instance;
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIManager();
                }
                return instance;
            }
        }



        public event Action<IButton> ButtonRegistered;
        public event Action<IButton> ButtonUnregistered;
        public event Action<IHighlightableUI> UIRegistered;
        public event Action<IHighlightableUI> UIUnregistered;
        public event Action<string> ButtonClicked;

        /// <summary>
        /// Keys are never removed, so an id can remain with an empty list after all its objects
        /// unregister.
        /// </summary>
        private Dictionary<string, List<IHighlightableUI>> uiObjects = new Dictionary<string, List<IHighlightableUI>>();
        private static Logger log = LogManager.Instance.GetLogger(typeof(UIManager),false);

        public void RegisterUI(IHighlightableUI _ui)
        {
            // Dictionary keys cannot be null, so a null InterfaceId is mapped to the empty string
            // here and in UnregisterUI.
            string id = _ui.InterfaceId ?? string.Empty;
            log.Debug("Registering UI Object with Id: " + id);
            if (!uiObjects.ContainsKey(id))
            {
                uiObjects.Add(id, new List<IHighlightableUI>());
            }
            // A second registration of the same object under the same id is only logged, and no
            // events fire.
            if (!uiObjects[id].Contains(_ui))
            {
                uiObjects[id].Add(_ui);
                if (UIRegistered != null)
                {
                    UIRegistered(_ui);
                }
                // For an object that also implements IButton, ButtonRegistered fires right after
                // UIRegistered.
                IButton button = _ui as IButton;
                if (button != null)
                {
                    if (ButtonRegistered != null)
                    {
                        ButtonRegistered(button);
                    }
                }
            }
            else
            {
                log.Err("Trying to add UI Object twice: " + id);
            }
        }

        public void UnregisterUI(IHighlightableUI _ui)
        {
            string id = _ui.InterfaceId ?? string.Empty;
            if (uiObjects.ContainsKey(id))
            {
                uiObjects[id].Remove(_ui);
                if (UIUnregistered != null)
                {
                    UIUnregistered(_ui);
                }
                IButton button = _ui as IButton;
                if (button != null)
                {
                    if (ButtonUnregistered != null)
                    {
                        ButtonUnregistered(button);
                    }
                }

            }
            else
            {
                log.Warn("Trying to remove unknown UI Object: " + id);
            }
        }

        public bool IsRegistered(string _id)
        {
            // Checking Count as well as the key matters because emptied lists stay in the map.
            return uiObjects.ContainsKey(_id) && uiObjects[_id].Count > 0;
        }

        public bool IsVisible(string _id)
        {
            // Returns true as soon as any object under the id reports visible, and false for an
            // unknown id or one whose objects are all hidden.
            if (uiObjects.ContainsKey(_id))
            {
                for (int i = 0; i < uiObjects[_id].Count; i++)
                {
                    if (uiObjects[_id][i].IsVisible)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        public List<IHighlightableUI> GetUIObjects(string _id)
        {
            if (uiObjects.ContainsKey(_id))
            {
                // Returns a new list, so callers can change it without affecting the registry.
                return new List<IHighlightableUI>(uiObjects[_id]);
            }
            else
            {
                return new List<IHighlightableUI>();
            }
        }

        /// <summary>
        /// Keeps only the objects that implement IButton. For example, an id shared by a panel and
        /// two buttons yields those two buttons.
        /// </summary>
        public List<IButton> GetButtons(string _id)
        {
            List<IButton> buttons = new List<IButton>();
            if (uiObjects.ContainsKey(_id))
            {
                var uiObjectList = uiObjects[_id];
                for (int i = 0; i < uiObjectList.Count; i++)
                {
                    IButton button = uiObjectList[i] as IButton;
                    if (button != null)
                    {
                        buttons.Add(button);
                    }
                }
            }
            return buttons;
        }

        /// <summary>
        /// Get all the current registered buttons.
        /// </summary>
        /// <returns>List of buttons.</returns>
        public List<IButton> GetButtons()
        {
            List<IButton> buttons = new List<IButton>();
            // Collects buttons from every id, including the empty-string id.
            foreach (var pair in uiObjects)
            {
                var uiObjectList = pair.Value;
                for (int i = 0; i < uiObjectList.Count; i++)
                {
                    IButton button = uiObjectList[i] as IButton;
                    if (button != null)
                    {
                        buttons.Add(button);
                    }
                }
            }
            return buttons;
        }

        /// <summary>
        /// Only forwards the id to subscribers and does not check whether it is registered.
        /// </summary>
        public void NotifyButtonClicked(string _interfaceId)
        {
            if (ButtonClicked != null)
            {
                ButtonClicked(_interfaceId);
            }
        }
    }
}
