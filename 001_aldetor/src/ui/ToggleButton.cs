using UnityEngine;
using System;
using aldetor.datatypes;
using aldetor.sanitycheck;

namespace aldetor.ui {
    /// <summary>
    /// Toggle button. This button forwards click event from button and toggles between on and off 
    /// </summary>
    public class ToggleButton : MonoBehaviour, ISanityCheck {
        [SerializeField] [NotNull] StatefulButton button;
        [SerializeField] [NotNull] GameObject OnContent;
        [SerializeField] [NotNull] GameObject OffContent;

        public event Action<ToggleButton> Toggeled;

        private bool state;

        /// <summary>
        /// Gets the state of the toggle button.
        /// </summary>
        /// <value><c>true</c> if state; otherwise, <c>false</c>.</value>
        public bool State {
            get {
                return state;
            }
        }
        private void Awake() {
            SetState(true);
        }
        private void Start() {
            button.Clicked += onClicked;
        }

        private void OnDestroy() {
            button.Clicked -= onClicked;
        }

        private void onClicked(StatefulButton _obj) {
            SetState(!state);
            if (Toggeled!=null) {
                Toggeled(this);
            }
        }

        public void SetState(bool _state) {
            if (state != _state) {
                state = _state;
                OnContent.SetActive(_state);
                OffContent.SetActive(!_state);
            }
        }

        #region sainity check

        public bool DoSanityCheck(ISanityCheckLogger _log) {
            return SanityCheckUtil.checkAttributes(this, _log);   
        }

        #endregion
    }
}
