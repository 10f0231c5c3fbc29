/*
 * Drives one pooled ship on a tower floor through a loop of states. The ship hovers until it is
 * tapped, or leaves by itself when a crew member is assigned. It then plays a fly-out clip and a
 * fly-in clip, counts down an unload time with a progress bar, pays out credits and returns to
 * hover. Update advances the loop each frame, and each state change goes through switchState,
 * which checks the transition, shows or hides the jet, highlight, tap indicator and progress bar,
 * plays the matching clip and publishes the new state on the tower's event bus. SetBalancing must
 * run before a ship unloads, because income, duration, auto-unload and the crit chance all come
 * from the balancing, floor and ship index it stores. The pool calls OnPooledInit and
 * OnPooledRelease to reset the ship, wire its button and register it with the UI manager.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using aldetor.balancing;

using aldetor.util;
using aldetor.logging;
using aldetor.datatypes;
using aldetor.game;
using aldetor.objectpool;
using aldetor.sanitycheck;
using aldetor.transactions.db;
using aldetor.sound;

using aldetor.ui;
using aldetor.ui.fx;

using aldetor.ships;
using aldetor.tutorial;
using aldetor.crewmember;

namespace aldetor.game.ui
{
    public class FlyingShipUI :
        Poolable, ISanityCheck, IHighlightableUI
    {

        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(FlyingShipUI), false);

        // ------------------------------------------------------------- Scene references ---
        [Header("UI")]
        [SerializeField, NotNull] private Image ShipContainer;
        /// <summary>
        /// Sprite shown when holo mode is off; SetHoloMode and OnPooledInit swap ShipContainer
        /// between this and holoImage.
        /// </summary>
        [SerializeField, PreviewSprite, NotNull] private Sprite defaultImage;
        [SerializeField, PreviewSprite, NotNull] private Sprite holoImage;
        /// <summary>
        /// Optional jet visuals, active only in FlyIn and FlyOut; a null reference is skipped.
        /// </summary>
        [SerializeField] private GameObject JetContainer;
        /// <summary>
        /// Active only while hovering with a manual tap expected, that is neither auto-unloading
        /// nor in holo mode.
        /// </summary>
        [SerializeField, NotNull] private GameObject HighlightContainer;
        [SerializeField, NotNull] private Button button;
        [SerializeField, NotNull] private RectTransform progressBarContainer;
        /// <summary>
        /// Size passed to the progress bar each time it is faded in.
        /// </summary>
        [SerializeField] private Vector2 progressBarSize;
        // ------------------------------------------------------------- Animations ---
        [Header("Animation")]
        [SerializeField, NotNull] private Animation animationComp;
        /// <summary>
        /// The lengths of the fly-in and fly-out clips form the travel part of the Progress
        /// timeline and of MinimumDuration.
        /// </summary>
        [SerializeField, NotNull] private AnimationClip FlyInAnim;
        [SerializeField, NotNull] private AnimationClip HoverAnim;
        [SerializeField, NotNull] private AnimationClip FlyOutAnim;
        /// <summary>
        /// Hover waits for a tap or for auto-unload, FlyOut and FlyIn play the trip, Unload counts
        /// down unloadTime and pays credits, Disabled hides the ship, and Static shows it without
        /// starting the loop; switchState decides which transitions are accepted.
        /// </summary>
        public enum State
        {
            Disabled,
            FlyIn,
            Hover,
            Unload,
            FlyOut,
            Wait,
            Static
        }
        // ------------------------------------------------------------- SFX ---
        [Header("SFX")]
        [SerializeField] private AudioClipWithVolumeConfig tapEnabledSound;
        [SerializeField] private AudioClipWithVolumeConfig tapDisabledSound;
        // ------------------------------------------------------------- Prefab Refs ---
        [Header("Prefabs")]
        [SerializeField, NotNull] private ShipProgressBar progressBarPrefab;
        /// <summary>
        /// Pooled marker placed on the ship while it waits for a manual tap.
        /// </summary>
        [SerializeField, NotNull] private EmptyPoolable TapIndicatorPrefab;
        [SerializeField] private EmptyPoolable HighlightPrefab;
        [SerializeField, NotNull] private OneTimePoolableAnim spawnAnim;

        // --------------------------------------------------------------------------------------- Member variables ---
        private bool holoMode;
        /// <summary>
        /// Floor and ship index stay -1 until SetBalancing; OnPooledInit resets them to 0.
        /// </summary>
        private int floorId = -1;
        private int shipIdx = -1;
        private string interfaceId = string.Empty;
        /// <summary>
        /// Base credits per payout from ShipHelper; tower boosts and crits are applied on top of
        /// this in Update.
        /// </summary>
        private double credits = 0;
        /// <summary>
        /// Unload duration in seconds from ShipHelper.GetShipDuration; it is 0 for a ship whose
        /// floor level is below its unlock level.
        /// </summary>
        private float unloadTime = 0f;
        /// <summary>
        /// Seconds spent in the current Unload; reset on entering Unload and when a payout
        /// completes.
        /// </summary>
        private float elapsedUnloadTime = 0f;
        private TowerBalancing balancing;
        /// <summary>
        /// True when the floor has a crew member assigned to this ship, which makes Hover leave
        /// without a tap.
        /// </summary>
        private bool isAutoUnload = false;
        private RectTransform rectTransform;
        /// <summary>
        /// Only switchState writes this after initialisation.
        /// </summary>
        private State state = State.Disabled;
        private ShipProgressBar progressBarUI;
        private EmptyPoolable tapIndicatorUI;
        private EmptyPoolable highlightObj;

        // ------------------------------------------------------------- Events ---
        public event Action<FlyingShipUI> Clicked;

        // ------------------------------------------------------------- Public Methods ---
        public void SetHoloMode(bool _val)
        {
            // Only an actual change does work; re-running switchState with the current state
            // refreshes the highlight and tap indicator for the new mode, for example leaving holo
            // mode while hovering adds the tap indicator.
            if (holoMode != _val)
            {
                holoMode = _val;
                if (holoMode)
                {
                    ShipContainer.sprite = holoImage;
                }
                else
                {
                    ShipContainer.sprite = defaultImage;
                }
                switchState(state);
            }
        }

        /// <summary>
        /// Takes a one-shot spawn effect from the pool, parents it to the ship container keeping
        /// its local layout, and starts it.
        /// </summary>
        public void PlaySpawnAnim()
        {
            GameObject o = PooledObjectManager.Instance.GetObject(spawnAnim);
            o.transform.SetParent(ShipContainer.transform, false);
            OneTimePoolableAnim anim = o.GetComponent<OneTimePoolableAnim>();
            anim.StartAnimation();
        }

        /// <summary>
        /// Maps the current state onto one timeline of length FlyOut + FlyIn + unloadTime, ordered
        /// FlyOut, then FlyIn, then Unload, and returns the fraction reached. Example: with 1 s
        /// clips and unloadTime 3, an Unload with 1 s elapsed gives (1 + 1 + 1) / 5 = 0.6. Hover,
        /// Disabled and Static count as 0.
        /// </summary>
        public float Progress
        {
            get
            {
                float fullTime = FlyInAnim.length + FlyOutAnim.length + unloadTime;
                float curTime = 0;
                if (state == State.Hover)
                {
                    curTime = 0f;
                }
                else if (state == State.FlyOut)
                {
                    curTime = animationComp[FlyOutAnim.name].time;
                }
                else if (state == State.FlyIn)
                {
                    curTime = FlyOutAnim.length + animationComp[FlyInAnim.name].time;
                }
                else if (state == State.Unload)
                {
                    curTime = FlyOutAnim.length + FlyInAnim.length + elapsedUnloadTime;
                }
                return curTime / fullTime;
            }
        }

        /// <summary>
        /// Inverse of Progress. It first forces Disabled, because switchState accepts Hover,
        /// FlyOut, FlyIn and Unload from Disabled, and then it enters the state that covers the
        /// time and seeks into it. Example: 1 s clips, unloadTime 3 and progress 0.6 give 3 s,
        /// which is past both clips, so the ship enters Unload with 1 s elapsed.
        /// </summary>
        public void SetProgress(float _progress)
        {
            float fullTime = FlyInAnim.length + FlyOutAnim.length + unloadTime;
            float curTime = _progress * fullTime;
            switchState(State.Disabled);
            if (curTime <= 0f)
            {
                switchState(State.Hover);

            }
            else if (curTime <= FlyOutAnim.length)
            {
                switchState(State.FlyOut);
                // Seek after switchState, since entering the state has just played the rewound
                // clip from its start.
                animationComp[FlyOutAnim.name].time = curTime;
            }
            else if (curTime <= FlyOutAnim.length + FlyInAnim.length)
            {
                switchState(State.FlyIn);
                animationComp[FlyInAnim.name].time = curTime - FlyOutAnim.length;
            }
            else
            {
                switchState(State.Unload);
                // Set after switchState because entering Unload resets elapsedUnloadTime to 0.
                elapsedUnloadTime = curTime - FlyOutAnim.length - FlyInAnim.length;
            }
        }

        /// <summary>
        /// Stores the tower balancing and ship position, re-registers the UI under the id built
        /// from them, and reloads income, duration and auto-unload.
        /// </summary>
        public void SetBalancing(TowerBalancing _balancing, int _floorId, int _shipIdx)
        {
            this.balancing = _balancing;
            this.floorId = _floorId;
            this.shipIdx = _shipIdx;
            this.setInterfaceId(_floorId, _shipIdx);
            updateBalancing();
        }

        /// <summary>
        /// With no balancing only isAutoUnload is cleared; unloadTime and credits keep their last
        /// values.
        /// </summary>
        private void updateBalancing()
        {
            isAutoUnload = false;
            if (balancing != null)
            {
                TowersTowerFloor floorTransaction = TransactionDBManager.Instance.Towers.GetTower(balancing.Id).GetFloor(floorId);
                // default unload time
                unloadTime = (float)ShipHelper.GetShipDuration(balancing, floorId, shipIdx);
                credits = ShipHelper.GetShipIncome(balancing, floorId, shipIdx);
                this.isAutoUnload = floorTransaction.HasAssignedCrewMember(shipIdx);
            }
        }

        /// <summary>
        /// Shortest cycle the clips allow; ShipHelper clamps ship durations to at least the
        /// MinimumDuration of the floor's ship prefab.
        /// </summary>
        public float MinimumDuration
        {
            get { return FlyInAnim.length + FlyOutAnim.length; }
        }

        /// <summary>
        /// Re-reads income, duration and crew assignment from the current balancing; the current
        /// state and its progress are left as they are.
        /// </summary>
        public void UpdateUI()
        {
            updateBalancing();
        }

        public RectTransform RectTransform
        {
            get { return rectTransform; }
        }

        /// <summary>
        /// Delegates validation of this component's attribute-marked fields to SanityCheckUtil.
        /// </summary>
        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }

        public State ShipState
        {
            get { return state;  }
        }

        /// <summary>
        /// Caches the RectTransform that the RectTransform property returns; a missing one is only
        /// logged.
        /// </summary>
        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                log.Err("Object has no RectTransform assigned!");
            }
        }

        /// <summary>
        /// Resets a reused instance to a hidden holo ship with no balancing, adds the tap handler
        /// and registers with the UI manager under the current interface id. The listener added
        /// here is removed again by RemoveAllListeners in OnPooledRelease.
        /// </summary>
        public override void OnPooledInit()
        {
            credits = 0;
            unloadTime = 0;
            elapsedUnloadTime = 0;
            balancing = null;
            floorId = 0;
            shipIdx = 0;
            isAutoUnload = false;
            holoMode = true;
            ShipContainer.sprite = holoImage;
            switchState(FlyingShipUI.State.Disabled);
            button.onClick.AddListener(onButton);

            UIManager.Instance.RegisterUI(this);
        }

        /// <summary>
        /// Undoes OnPooledInit: drops the button listeners, returns the progress bar and tap
        /// indicator to the pool, and unregisters.
        /// </summary>
        public override void OnPooledRelease()
        {
            button.onClick.RemoveAllListeners();
            cleanupProgressBar();
            cleanupTapIndicator();

            UIManager.Instance.UnregisterUI(this);
        }

        /// <summary>
        /// Also unregisters when the object is destroyed rather than released to the pool.
        /// </summary>
        void OnDestroy()
        {
            UIManager.Instance.UnregisterUI(this);
        }

        // ------------------------------------------------------------- Private methods ---

        private void onButton()
        {
            // A tap counts only while hovering outside holo mode: it reports the click by
            // interface id, plays the enabled sound and sends the ship out. Any other tap plays
            // the disabled sound and raises Clicked.
            if ((state == State.Hover) && (!holoMode))
            {
                UIManager.Instance.NotifyButtonClicked(this.InterfaceId);
                if (tapEnabledSound != null && MenuAudioSource.Instance != null)
                {
                    MenuAudioSource.Instance.PlayOneShot(tapEnabledSound);
                }
                switchState(State.FlyOut);
            }
            else
            {
                if (tapDisabledSound != null && MenuAudioSource.Instance != null)
                {
                    MenuAudioSource.Instance.PlayOneShot(tapDisabledSound);
                }
                if (Clicked != null)
                {

                    Clicked(this);
                }
            }
        }

        /// <summary>
        /// Starts the loop in Hover; ignored unless the ship is Disabled.
        /// </summary>
        public void StartAnim()
        {
            if (state == State.Disabled)
            {
                switchState(State.Hover);
            }
        }

        /// <summary>
        /// Shows the ship without starting the loop; ignored unless the ship is Disabled.
        /// </summary>
        public void StartStaticAnim()
        {
            if (state == State.Disabled)
            {
                switchState(State.Static);
            }
        }

        /// <summary>
        /// Advances the loop each frame. Clip-driven states move on once the Animation component
        /// stops playing: FlyIn goes to Unload and FlyOut goes to FlyIn. Hover leaves by itself
        /// only for auto-unload ships outside holo mode.
        /// </summary>
        void Update()
        {
            if (state == State.FlyIn && !animationComp.isPlaying)
            {
                switchState(State.Unload);
            }
            else if ((state == State.Hover) && (isAutoUnload) && (!holoMode))
            {
                switchState(State.FlyOut);
            }
            else if (state == State.Unload)
            {
                // Accumulates frame time and feeds the bar the completed fraction; for example,
                // 1.5 s of a 3 s unload shows 0.5.
                elapsedUnloadTime += Time.deltaTime;
                SetProgressBar(elapsedUnloadTime / unloadTime);
                if (elapsedUnloadTime >= unloadTime)
                {
                    // Payout: the timer is reset, and the local starts from the base credits and
                    // shadows the field, so the field keeps the unboosted value for the next
                    // cycle.
                    elapsedUnloadTime = 0f;
                    var credits = this.credits;
                    HudFxLayer.CreditsFXType crType = HudFxLayer.CreditsFXType.Default;

                    if (TowerContext.Instance != null)
                    {
                        // Tower boosts may raise the amount, and any increase switches the effect
                        // to Double.
                        credits = TowerContext.Instance.GetBoostedTowerCredits(this.credits);
                        if (credits > this.credits)
                        {
                            crType = HudFxLayer.CreditsFXType.Double;
                        }
                    }

                    // Crew perk chance of an extra-loot crit, compared with a uniform random value
                    // in [0, 1]. For example, 0.25 succeeds on about a quarter of payouts, and 0
                    // never succeeds because of the > 0 check. A crit multiplies the possibly
                    // boosted amount and overrides the Double effect.
                    float critBoost = CrewMemberBoostHelper.GetBoostPerShip(CrewMemberPerkTypes.ExtraLootChance, balancing.Id, floorId, shipIdx);

                    if (critBoost > 0 && critBoost >= UnityEngine.Random.value)
                    {
                        credits *= this.balancing.CritBoostFactor;
                        crType = HudFxLayer.CreditsFXType.Crit;
                    }

                    CurrencyManager.Instance.AddCredits(credits);
                    HudFxLayer.Instance.StartCreditsFX(
                        crType,
                        ShipContainer.transform.position,
                        aldetor.util.NumberFormatUtil.DoubleToFormatedString(credits, false)
                    );
                    // Back to Hover, which replays the hover clip and fades the progress bar out.
                    switchState(State.Hover);
                }
            }
            else if (state == State.FlyOut && !animationComp.isPlaying)
            {
                switchState(State.FlyIn);
            }
        }

        /// <summary>
        /// Accepts only these transitions: any state to Disabled or Static, FlyOut or Disabled to
        /// FlyIn, Unload, Disabled or Hover to Hover, FlyIn or Disabled to Unload, and Hover or
        /// Disabled to FlyOut. A rejected transition is logged, leaves state unchanged and
        /// publishes nothing.
        /// </summary>
        private void switchState(State _state)
        {
            // These visibility updates and the tap-indicator removal run before the transition
            // check below.
            ShipContainer.gameObject.SetActive(_state != State.Disabled);
            if (JetContainer != null)
            {
                JetContainer.SetActive(
                    _state == State.FlyIn ||
                    _state == State.FlyOut
                );
            }
            HighlightContainer.SetActive(_state == State.Hover && !isAutoUnload && !holoMode);
            // The tap indicator is removed on every switch and recreated only by the Hover branch,
            // so it exists only while hovering.
            cleanupTapIndicator();

            if (_state == State.Disabled)
            { // allow transition from anywhere to Disabled
                // Stop and rewind so that a later Play starts each clip from its beginning; the
                // progress bar is released at once rather than faded.
                animationComp.Stop();
                animationComp.Rewind();
                cleanupProgressBar();
            }
            else if (
                _state == State.FlyIn && (
                    state == State.FlyOut ||
                    state == State.Disabled
                )) {
                animationComp.Play(FlyInAnim.name);
                cleanupProgressBar();
            }
            else if (
                _state == State.Hover && (
                    state == State.Unload ||
                    state == State.Disabled ||
                    state == State.Hover
                )) {
                // Hover replays the hover clip, shows the tap indicator only when a manual tap is
                // expected, and fades any progress bar out.
                animationComp.Play(HoverAnim.name);
                if (!isAutoUnload && !holoMode)
                {
                    showTapIndicator();
                }
                disableProgressBar();
            }
            else if (
                _state == State.Unload && (
                    state == State.FlyIn ||
                    state == State.Disabled
                )) {
                // Entering Unload restarts the countdown and reuses the hover clip while the bar
                // fades in.
                elapsedUnloadTime = 0f;
                animationComp.Play(HoverAnim.name);
                enableProgressBar();
            }
            else if (
                _state == State.FlyOut && (
                    state == State.Hover ||
                    state == State.Disabled
                )) {
                animationComp.Play(FlyOutAnim.name);
            }
            else if (_state == State.Static)
            {
                ShipContainer.gameObject.SetActive(true);
            }
            else
            {
                log.Warn("Not allowed state transition: " + state + " -> " + _state);
                return;
            }
            state = _state;

            // Listeners on the tower event bus receive the ship's interface id and new state;
            // without a TowerContext nothing is sent.
            FlyingShipStateChangedMessage msg = new FlyingShipStateChangedMessage();
            msg.shipId = InterfaceId;
            msg.state = this.state;
            if (TowerContext.Instance != null)
            {
                TowerContext.Instance.EventBus.Notify(msg);
            }
        }

        /// <summary>
        /// Lazily takes a bar from the pool on first use and keeps it until cleanup; each call
        /// resizes it and fades it in. Without a prefab or container nothing is shown.
        /// </summary>
        private void enableProgressBar()
        {
            if (progressBarUI == null
                && progressBarPrefab != null
                && progressBarContainer != null)
            {
                GameObject o = PooledObjectManager.Instance.GetObject(progressBarPrefab);
                progressBarUI = o.GetComponent<ShipProgressBar>();
                progressBarUI.RectTransform.SetParent(progressBarContainer, false);
            }

            if (progressBarUI != null)
            {
                progressBarUI.SetSize(progressBarSize);
                progressBarUI.FadeIn();
            }

        }

        /// <summary>
        /// Fades the bar out and returns it to the pool only when the fade completes, through the
        /// callback.
        /// </summary>
        private void disableProgressBar()
        {
            if (progressBarUI != null)
            {
                progressBarUI.FadeOut(cleanupProgressBar);
            }
        }

        private void SetProgressBar(float _progress)
        {
            if (progressBarUI != null)
            {
                progressBarUI.SetProgress(_progress);
            }
        }

        /// <summary>
        /// Returns the bar to the pool immediately and forgets it, so the next enableProgressBar
        /// takes a fresh one.
        /// </summary>
        private void cleanupProgressBar()
        {
            if (progressBarUI != null)
            {
                PooledObjectManager.Instance.ReleaseObject(progressBarUI);
                progressBarUI = null;
            }
        }

        /// <summary>
        /// Creates the indicator once under the ship container; repeated calls keep the existing
        /// one.
        /// </summary>
        private void showTapIndicator()
        {
            if (tapIndicatorUI == null)
            {
                GameObject o = PooledObjectManager.Instance.GetObject(TapIndicatorPrefab);
                o.transform.SetParent(ShipContainer.transform, false);
                tapIndicatorUI = o.GetComponent<EmptyPoolable>();
            }

        }

        private void cleanupTapIndicator()
        {
            if (tapIndicatorUI != null)
            {
                PooledObjectManager.Instance.ReleaseObject(tapIndicatorUI);
                tapIndicatorUI = null;
            }
        }

        private void setInterfaceId(int _floorId, int _shipId)
        {
            // to simplify registering of interface events,
            // change registration by hand
            UIManager.Instance.UnregisterUI(this);

            // Example: floor 2 and ship 1 give ship_2_1; this id is sent with button clicks and
            // state messages.
            interfaceId = "ship_" + _floorId + "_" + _shipId;

            UIManager.Instance.RegisterUI(this);
        }

        public string InterfaceId
        {
            get { return this.interfaceId; }
        }

        /// <summary>
        /// Creates the highlight once under the ship's root transform; without a prefab nothing is
        /// highlighted.
        /// </summary>
        public void EnableHighlight()
        {
            Debug.Log("Enable highlight!");

            if (highlightObj == null && HighlightPrefab != null)
            {
                GameObject o = PooledObjectManager.Instance.GetObject(HighlightPrefab);
                o.transform.SetParent(this.transform, false);
                highlightObj = o.GetComponent<EmptyPoolable>();
            }
        }

        /// <summary>
        /// Returns the highlight to the pool; does nothing when none is shown.
        /// </summary>
        public void DisableHighlight()
        {
            if (highlightObj != null)
            {
                PooledObjectManager.Instance.ReleaseObject(highlightObj);
                highlightObj = null;
            }
        }

        public void ShowUI()
        {
        }

        public void HideUI()
        {
        }

        /// <summary>
        /// Always reports visible, and ShowUI and HideUI do nothing.
        /// </summary>
        public bool IsVisible
        {
            get { return true; }
        }
    }
}
