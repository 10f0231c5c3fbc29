/*
 * Drives a pooled progress bar made of a root RectTransform, a mask whose width shows the
 * progress, and a fill behind it. Awake records how much smaller the mask and fill are than the
 * root, and SetSize keeps those margins so SetProgress can size the mask as a fraction of the
 * fill. A CanvasGroup alpha is eased each frame in Update, and FadeOut callbacks run when a fade
 * ends near transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using aldetor;
using aldetor.datatypes;
using aldetor.sanitycheck;
using aldetor.logging;
using aldetor.objectpool;
using aldetor.util;

namespace aldetor.game.ui
{
    public class ShipProgressBar : Poolable, ISanityCheck 
    {
        private static aldetor.logging.Logger log = LogManager.Instance.GetLogger(typeof(ShipProgressBar));

        [Header("UI")]
        [SerializeField, NotNull]
        private CanvasGroup canvasGroup;

        [SerializeField, NotNull]
        private RectTransform MaskTransform;

        [SerializeField, NotNull]
        private RectTransform FillTransform;

        [Header("Easing")]
        [SerializeField]
        private float easingTime;

        [SerializeField]
        private SplineEasing easingType;

        private readonly CallbackList fadeOutCallbacks = new CallbackList();
        private RectTransform rectTransform;
        private ValueEasing alphaEasing;
        /// <summary>
        /// Root size minus mask size and root size minus fill size, measured once in Awake from the
        /// layout as authored; Offset is the mask's authored position, restored by SetSize.
        /// </summary>
        private Vector2 MaskDiff;
        private Vector2 FillDiff;
        private Vector2 Offset;

        public RectTransform RectTransform
        {
            get { return rectTransform; }
        }

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();

            if (rectTransform == null)
            {
                log.Err("Object has no RectTransform assigned!");
            }

            MaskDiff =  rectTransform.sizeDelta - MaskTransform.sizeDelta;
            FillDiff =  rectTransform.sizeDelta - FillTransform.sizeDelta;
            Offset = MaskTransform.anchoredPosition;

        }

        /// <summary>
        /// A bar taken from the pool starts fully transparent, and any fade left running from its
        /// last use is dropped.
        /// </summary>
        public override void OnPooledInit()
        {
            canvasGroup.alpha = 0;
            alphaEasing = null;
        }

        public override void OnPooledRelease()
        {
        }

        /// <summary>
        /// Example: if Awake saw a 200x20 root and a 190x14 mask, MaskDiff is (10, 6), so
        /// SetSize(300, 30) gives a 290x24 mask; the fill keeps its margin the same way and is
        /// recentred at zero.
        /// </summary>
        public void SetSize(Vector2 _size)
        {
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x);
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y);

            MaskTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x - MaskDiff.x);
            MaskTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y - MaskDiff.y);
            MaskTransform.anchoredPosition = Offset;

            FillTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x - FillDiff.x);
            FillTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y - FillDiff.y);
            FillTransform.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Progress is not clamped: with a fill 290 wide, 0.5 gives a mask 145 wide. After a
        /// resize, call SetSize first so the fill width used here is current.
        /// </summary>
        public void SetProgress(float _progress)
        {
            MaskTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _progress * FillTransform.sizeDelta.x);
        }

        public void FadeIn()
        {
            alphaEasing = new ValueEasing(canvasGroup.alpha, 1, easingTime, easingType);
        }

        /// <summary>
        /// If FadeIn replaces this easing before it ends, the callback stays queued and runs only
        /// when a later fade finishes below 0.1.
        /// </summary>
        public void FadeOut(System.Action _callback = null)
        {
            fadeOutCallbacks.AddCallback(_callback);
            alphaEasing = new ValueEasing(canvasGroup.alpha, 0, easingTime, easingType);
        }

        private void Update()
        {
            if (alphaEasing != null)
            {
                alphaEasing.Increase(Time.deltaTime);
                canvasGroup.alpha = alphaEasing.Current;
                if (alphaEasing.EndReached)
                {
                    alphaEasing = null;

                    // A FadeIn that ends at 1 does not trigger the queued callbacks; only a fade
                    // that ends near transparent does.
                    if (canvasGroup.alpha < 0.1f)
                    {
                        fadeOutCallbacks.CallCallbacks();
                    }
                }
            }
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}
