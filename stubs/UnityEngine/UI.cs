/*
 * Stand-in for the Unity engine's UI (plain, no rendering, no layout): Sprite, CanvasGroup,
 * CanvasRenderer and GUIStyle, and in UnityEngine.UI the Graphic/Image/Text, Selectable/Button
 * and ScrollRect components as holders of their values. A tap is the host invoking a Button's
 * onClick; a held finger is the host's SetPressed, which IsPressed answers.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField, FormerlySerializedAs("alpha")]
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
    }

    /// <summary>Immediate-mode GUI style: only referenced by an editor helper.</summary>
    public class GUIStyle
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual void SetAllDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public class Image : Graphic
    {
        [SerializeField, FormerlySerializedAs("sprite")]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField, FormerlySerializedAs("text")]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField, FormerlySerializedAs("pressedSprite")]
        private Sprite m_PressedSprite;

        public Sprite pressedSprite
        {
            get { return m_PressedSprite; }
            set { m_PressedSprite = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap
        }

        [SerializeField, FormerlySerializedAs("interactable")]
        private bool m_Interactable = true;

        [SerializeField, FormerlySerializedAs("transition")]
        private Transition m_Transition = Transition.ColorTint;

        [SerializeField, FormerlySerializedAs("spriteState")]
        private SpriteState m_SpriteState;

        public bool interactable
        {
            get { return m_Interactable; }
        }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set { m_SpriteState = value; }
        }

        /// <summary>The GameObject's Image; one is added when missing, so it is never null.</summary>
        public Image image
        {
            get
            {
                Image found = GetComponent<Image>();
                if (found == null)
                {
                    found = gameObject.AddComponent<Image>();
                }
                return found;
            }
        }

        private bool isPointerDown;

        /// <summary>The host's finger goes down on this part (true) or lifts off it (false).</summary>
        public void SetPressed(bool pressed)
        {
            isPointerDown = pressed;
        }

        public bool IsPressed()
        {
            return isPointerDown;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Not serialized: every copy gets a fresh event without listeners.
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        private float verticalPosition = 1f;

        /// <summary>0 is the bottom, 1 the top; kept within [0, 1].</summary>
        public float verticalNormalizedPosition
        {
            get { return verticalPosition; }
            set { verticalPosition = Mathf.Clamp01(value); }
        }
    }
}
