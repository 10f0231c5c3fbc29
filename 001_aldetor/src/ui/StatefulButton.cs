/*
 * Extends the Unity button with an enabled/disabled look, a click path that can be vetoed, pressed
 * feedback and optional tap-and-hold repeats. Every click, whether it comes from the base button,
 * InjectClick or tap-and-hold, goes through onclick. There a check delegate may drop the click
 * before the UI manager is notified with the interface id and Clicked is raised. The enabled state
 * only picks sprites and sounds and does not block clicks. The button registers with the UI
 * manager in Awake and leaves it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using aldetor.tutorial;
using aldetor;
using aldetor.sound;
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.objectpool;
namespace aldetor.ui {
    public class StatefulButton :Button, ISanityCheck, IButton, IHighlightableUI {

        [SerializeField]
        private bool ignoreTutorial = false;

        [Header("UI")]
        [SerializeField][NotNull] private CanvasRenderer canvasRenderer = default(CanvasRenderer);

        [SerializeField][NotNull] private Sprite enabledImage;
        [SerializeField][NotNull] private Sprite enabledPressedImage;
        [SerializeField][NotNull] private Sprite disabledImage;
        [SerializeField][NotNull] private Sprite disabledPressedImage;
        [SerializeField] private RectTransform contentTransform;
        [SerializeField] private Vector2 contentOffset;

        [Header("ID")]
        [SerializeField] private string idPrefix = string.Empty;

        [Header("SFX")]
        [SerializeField] private AudioClipWithVolumeConfig enabledSound;
        [SerializeField] private AudioClipWithVolumeConfig disabledSound;
			
        /// <summary>
        /// Raised after the UI manager notification, for every click that passes the check
        /// delegate.
        /// </summary>
        public event Action<StatefulButton> Clicked;

        [Header("Prefabs")]
        [SerializeField] private EmptyPoolable highlightPrefab;

        [Header("Tap & Hold")]
        [SerializeField] private bool enableTapAndHold;
        [SerializeField] private float initialTapDelay;
        [SerializeField] private float holdDelay;

        /// <summary>
        /// Optional veto consulted on each click; when it returns false the click is dropped unless
        /// ignoreTutorial is set.
        /// </summary>
        private ButtonCheckDelegate checkDelegate;
        private EmptyPoolable highlightObj;
        private bool state;
        private bool pressedState;
        private bool lockedPressedState;

        public enum TapAndHoldState {None,InitialTapDelay,HoldDelay}
        private TapAndHoldState tapHoldState;
        private float tapAndHoldTimer;
		
        private string interfaceId = string.Empty;

        public string InterfaceId { get { return interfaceId; } }

        public void SetCheckDelegate(ButtonCheckDelegate _delegate) {
            checkDelegate = _delegate;
        }

        public void EnableHighlight() {
            // At most one highlight exists at a time, and a missing prefab makes this a no-op.
            if (highlightObj == null && highlightPrefab != null) {
                GameObject go = PooledObjectManager.Instance.GetObject(highlightPrefab);
                go.transform.SetParent(transform, false);
                highlightObj = go.GetComponent<EmptyPoolable>();
            }
        }

        public void DisableHighlight() {
            if (highlightObj != null) {
                PooledObjectManager.Instance.ReleaseObject(highlightObj);
                highlightObj = null;
            }
        }

        public bool State {
            get {
                return state;
            }
        }

        /// <summary>
        /// Only sprites change here. While LockPressedState is active the fields hold swapped
        /// sprites, so the pressed look is used.
        /// </summary>
        public void SetState(bool _state) {
            state = _state;
            if (_state) {
                image.sprite = enabledImage;
                spriteState = new SpriteState() { pressedSprite = enabledPressedImage };
            }else {
                image.sprite = disabledImage;
                spriteState = new SpriteState() { pressedSprite = disabledPressedImage };
            }
        }

        protected override void Awake() {
            base.Awake();
			
            interfaceId = idPrefix;
			
            image.sprite = enabledImage;
            spriteState = new SpriteState() { pressedSprite = enabledPressedImage };
            state = true;
            // Sprite swap is forced so that the pressed sprites set through spriteState take
            // effect.
            this.transition = Transition.SpriteSwap;
            UIManager.Instance.RegisterUI(this);
            this.onClick.AddListener(onclick);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            this.onClick.RemoveAllListeners();
            UIManager.Instance.UnregisterUI(this);
        }

        public void InjectClick() {
            onclick();
        }

        private void onclick() {
            bool doIt = true;


            if (checkDelegate != null) {
                doIt = checkDelegate(this);
            }

            // ignoreTutorial overrides a veto from the check delegate, but the delegate still
            // runs.
            if (ignoreTutorial) {
                doIt = true;
            }

            if (doIt) {
                UIManager.Instance.NotifyButtonClicked(this.InterfaceId);
                if (Clicked != null) {
                    Clicked(this);
                }
            }
        }

        public void SetButtonId(string _id) {
            if (_id == null) {
                _id = string.Empty;
            }
            // A null id is treated as empty, so the id becomes the bare prefix. The button is
            // re-registered only when the id actually changes, and it is unregistered while
            // interfaceId still holds the old value.
            string newInteraceId = idPrefix + _id;
            if (interfaceId != newInteraceId) {
                UIManager.Instance.UnregisterUI(this);
                interfaceId = newInteraceId;
                UIManager.Instance.RegisterUI(this);
            }
        }

        public void LockPressedState(bool _val) {
            // Swapping the normal and pressed sprites for both states makes the pressed look the
            // resting one. A second call with false swaps them back, and repeated calls with the
            // same value change nothing.
            if (this.lockedPressedState != _val) {
                Sprite s = enabledImage;
                enabledImage = enabledPressedImage;
                enabledPressedImage = s;
                s = disabledImage;
                disabledImage = disabledPressedImage;
                disabledPressedImage = s;
                if (state) {
                    image.sprite = enabledImage;
                } else {
                    image.sprite = disabledImage;
                }
            }
            this.lockedPressedState = _val;
        }

        private bool isPressedInternal() {
            // A locked button counts as pressed for the content offset and the press sound, but
            // tap-and-hold reads IsPressed directly.
            return lockedPressedState || IsPressed();
        }

        private void Update() {
            // Both checks compare against pressedState, so the offset and the sound fire once per
            // press and once per release, not every frame.
            if (isPressedInternal() && !this.pressedState) {
                this.pressedState = true;
                // play press sound
                if (contentTransform != null) {
                    contentTransform.localPosition = contentOffset;
                }
                if (MenuAudioSource.Instance != null) {
                    if (state && enabledSound != null) {
                        MenuAudioSource.Instance.PlayOneShot(enabledSound);
                    }
                    if (!state && disabledSound != null) {
                        MenuAudioSource.Instance.PlayOneShot(disabledSound);
                    }
                }
            }
            if (!isPressedInternal() && this.pressedState) {
                this.pressedState = false;
                if (contentTransform != null) {
                    contentTransform.localPosition = Vector3.zero;
                }
            }
            handleTapAndHold();
        }

        private void handleTapAndHold() {
            // Example: with initialTapDelay 0.5 and holdDelay 0.1, holding for one second clicks
            // at about 0.5 seconds and then about every 0.1 seconds. These repeats come on top of
            // the click the base button raises on release, and letting go resets the state.
            if (enableTapAndHold) {
                if (IsPressed()) {
                    if (tapHoldState == TapAndHoldState.None) {
                        
                        tapAndHoldTimer = initialTapDelay;
                        tapHoldState = TapAndHoldState.InitialTapDelay;
     
                    } else if (tapHoldState == TapAndHoldState.InitialTapDelay) {
                        tapAndHoldTimer -= Time.deltaTime;
                        if (tapAndHoldTimer <= 0) {
                            onclick();
                            tapHoldState = TapAndHoldState.HoldDelay;
                            tapAndHoldTimer = holdDelay;
                        }
                        
                    } else if (tapHoldState == TapAndHoldState.HoldDelay) {
                        tapAndHoldTimer -= Time.deltaTime;
                        if (tapAndHoldTimer <= 0) {
                            onclick();
                            tapAndHoldTimer = holdDelay;
                        }
                    }
                } else {
                    tapHoldState = TapAndHoldState.None;
                }
            }
        }

        public void HideUI() {
            // Culling only stops the button graphic from rendering; the content child is
            // deactivated separately.
            canvasRenderer.cull = true;
            if (contentTransform != null) {
                contentTransform.gameObject.SetActive(false);
            }
        }

        public bool IsVisible {
            get {
                return !canvasRenderer.cull;    
            }
        }

        public void ShowUI() {
            canvasRenderer.cull = false;
            // SetAllDirty makes the image rebuild its graphic after it was culled.
            image.SetAllDirty();
            if (contentTransform != null) {
                contentTransform.gameObject.SetActive(true);
            }
        }

        #region sanity check

        public bool DoSanityCheck(ISanityCheckLogger _log) {
            bool ok = true;

            // check attributes
            ok &= SanityCheckUtil.checkAttributes(this, _log);

            return ok;
        }

        #endregion
    }

    /// <summary>
    /// A concrete serializable list type, so that lists of buttons can be stored in serialized
    /// fields such as the one in ToggleGroup.
    /// </summary>
    [Serializable]
    public class StatefulButtonList : GenericList<StatefulButton>{}
}
