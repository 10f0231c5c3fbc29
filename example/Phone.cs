// What a phone shows and what a finger does: the screen stack, the credits, and the visible buttons
// and labels, grouped by the screen or pooled part they belong to; a tap invokes a visible button's
// onClick. An open menu screen covers the tower and the screens below it, the tutorial layer lies on
// top. A button is named by its interface id (the id the game and its tutorial use), else by the
// id of the ship or part it belongs to, else by its object's name.
using System.Collections.Generic;
using System.Text;
using aldetor.game;
using aldetor.objectpool;
using aldetor.ui;
using UnityEngine;
using UnityEngine.UI;

namespace aldetor.example
{
    public static class Phone
    {
        public static string Describe()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("screens: Menu [" + stack(ScreenController.MenuInstance) + "]  Tutorial [" + stack(ScreenController.TutorialInstance) + "]");
            text.AppendLine("credits: " + CurrencyManager.Instance.Credits);
            List<GameObject> groups = new List<GameObject>();
            Dictionary<GameObject, List<string>> lines = new Dictionary<GameObject, List<string>>();
            foreach (Transform part in visibleParts())
            {
                collect(part, part.gameObject, groups, lines);
            }
            foreach (GameObject group in groups)
            {
                text.AppendLine("[" + nameOf(group) + "] " + string.Join("  ", lines[group]));
            }
            return text.ToString();
        }

        /// <summary>
        /// Taps the first visible button with this id; false when there is none.
        /// </summary>
        public static bool Tap(string _id)
        {
            Button button = Find(_id);
            if (button == null)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// The first visible button with this id, or null.
        /// </summary>
        public static Button Find(string _id)
        {
            foreach (Button button in Buttons())
            {
                if (IdOf(button) == _id)
                {
                    return button;
                }
            }
            return null;
        }

        public static List<Button> Buttons()
        {
            List<Button> buttons = new List<Button>();
            foreach (Transform part in visibleParts())
            {
                foreach (Button button in part.GetComponentsInChildren<Button>())
                {
                    if (isVisible(button))
                    {
                        buttons.Add(button);
                    }
                }
            }
            return buttons;
        }

        public static string IdOf(Button _button)
        {
            for (Transform t = _button.transform; t != null; t = t.parent)
            {
                foreach (IHighlightableUI ui in t.GetComponents<IHighlightableUI>())
                {
                    if (!string.IsNullOrEmpty(ui.InterfaceId))
                    {
                        return ui.InterfaceId;
                    }
                }
            }
            return _button.name;
        }

        /// <summary>
        /// The top menu screen and the tutorial layer while a menu screen is open, else everything.
        /// </summary>
        private static List<Transform> visibleParts()
        {
            List<Transform> parts = new List<Transform>();
            IScreen[] menu = ScreenController.MenuInstance != null ? ScreenController.MenuInstance.GetComponentsInChildren<IScreen>() : new IScreen[0];
            if (menu.Length == 0)
            {
                foreach (GameObject root in EngineLoop.RootObjects)
                {
                    parts.Add(root.transform);
                }
                return parts;
            }
            parts.Add(menu[menu.Length - 1].transform);
            if (ScreenController.TutorialInstance != null)
            {
                parts.Add(ScreenController.TutorialInstance.transform);
            }
            return parts;
        }

        private static bool isVisible(Button _button)
        {
            IHighlightableUI ui = _button as IHighlightableUI;
            return _button.gameObject.activeInHierarchy && _button.interactable && (ui == null || ui.IsVisible);
        }

        private static string stack(ScreenController _controller)
        {
            List<string> names = new List<string>();
            if (_controller != null)
            {
                foreach (IScreen screen in _controller.GetComponentsInChildren<IScreen>())
                {
                    names.Add(nameOf(screen.gameObject));
                }
            }
            return string.Join(", ", names);
        }

        private static void collect(Transform _transform, GameObject _group, List<GameObject> _groups, Dictionary<GameObject, List<string>> _lines)
        {
            if (!_transform.gameObject.activeInHierarchy)
            {
                return;
            }
            if (_transform.GetComponent<IScreen>() != null || _transform.GetComponent<Poolable>() != null)
            {
                _group = _transform.gameObject;
            }
            string line = null;
            Button button = _transform.GetComponent<Button>();
            Text label = _transform.GetComponent<Text>();
            if (button != null && isVisible(button))
            {
                line = "(" + IdOf(button) + ")";
            }
            else if (label != null && !string.IsNullOrEmpty(label.text))
            {
                line = _transform.name + "=\"" + label.text + "\"";
            }
            if (line != null)
            {
                if (!_lines.ContainsKey(_group))
                {
                    _groups.Add(_group);
                    _lines.Add(_group, new List<string>());
                }
                _lines[_group].Add(line);
            }
            for (int i = 0; i < _transform.childCount; ++i)
            {
                collect(_transform.GetChild(i), _group, _groups, _lines);
            }
        }

        private static string nameOf(GameObject _obj)
        {
            return _obj.name.Replace("(Clone)", "");
        }
    }
}
