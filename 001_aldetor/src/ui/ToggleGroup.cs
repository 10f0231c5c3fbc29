/*
 * Makes a set of buttons behave like radio buttons: the selected one has its pressed state locked
 * and all others are unlocked. OnShow subscribes to every button and selects the first, and OnHide
 * unsubscribes, so the two must be called in pairs or clicks are handled twice.
 */
using UnityEngine;
using aldetor.datatypes;
using System;

namespace aldetor.ui {
    public class ToggleGroup : MonoBehaviour, ISubUI {
        [SerializeField] private StatefulButtonList buttons  = new StatefulButtonList();

        private int selectedInstanceId = 0;
        public event System.Action Changed;
        public int SelectedButton {
            get {
                for (int i = 0; i < buttons.Count; ++i) {
                    if (buttons[i].GetInstanceID() == selectedInstanceId) {
                        return i;
                    }
                }
                // Returns 0 both for the first button and when no button matches the stored id.
                return 0;
            }
        }

        public void OnShow() {
            for (int i = 0; i < this.buttons.Count; ++i) {
                buttons[i].Clicked += onButtonClicked;
            }
            if (buttons.Count>0) {
                selectButton(buttons[0]);
            }
        }

        public void OnHide() {
            for (int i = 0; i < this.buttons.Count; ++i) {
                buttons[i].Clicked -= onButtonClicked;
            }
        }

        /// <summary>
        /// Changed fires only for user clicks, not for OnShow or SelectButtonIdx.
        /// </summary>
        private void onButtonClicked(StatefulButton _btn) {
            selectButton(_btn);
            if (Changed != null) {
                Changed();
            }
        }

        private void selectButton(StatefulButton _btn) {
            selectedInstanceId = _btn.GetInstanceID();
            for (int i = 0; i < buttons.Count; ++i) {
                buttons[i].LockPressedState(buttons[i].GetInstanceID() == selectedInstanceId);
            }
        }

        public void SelectButtonIdx(int _idx) {
            // Out-of-range indexes are clamped: with three buttons, -2 selects index 0 and 5
            // selects index 2.
            if (_idx<0) {
                _idx = 0;
            }
            if (_idx>=buttons.Count) {
                _idx = buttons.Count-1;
            }
            selectButton(buttons[_idx]);
        }

    }
}
