/*
 * Stand-in for the Unity engine's EventSystems (plain, no rendering, no pointer input):
 * UIBehaviour with its overridable messages, and EventSystem, which makes itself current when it
 * is enabled.
 */
using UnityEngine.Serialization;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        [SerializeField, FormerlySerializedAs("pixelDragThreshold")]
        private int m_DragThreshold = 10;

        public static EventSystem current { get; internal set; }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }
    }
}
