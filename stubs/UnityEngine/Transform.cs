/*
 * Stand-in for the Unity engine's Transform and RectTransform (plain, no rendering): the
 * hierarchy (parent, ordered children) and positions as plain numbers. The world position is the
 * parent's world position plus the local one; rotation is only stored. A RectTransform's
 * anchoredPosition is the x/y of its localPosition, its corners are centred on its position.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// The position getter adds the parent's world position to the local one, ignoring the parent's
    /// rotation and scale, and rotation returns the stored local rotation. This differs from Unity,
    /// where position passes through the parent's rotation and scale and rotation is the world
    /// rotation.
    /// </summary>
    public class Transform : Component
    {
        [SerializeField, FormerlySerializedAs("localPosition"), FormerlySerializedAs("anchoredPosition")]
        private Vector3 m_LocalPosition;

        [SerializeField, FormerlySerializedAs("rotation")]
        private Quaternion m_LocalRotation = Quaternion.identity;

        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get
            {
                return ReferenceEquals(parentTransform, null) ? m_LocalPosition : parentTransform.position + m_LocalPosition;
            }
            set
            {
                m_LocalPosition = ReferenceEquals(parentTransform, null) ? value : value - parentTransform.position;
            }
        }

        public Quaternion rotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        /* hierarchy */

        public Transform parent
        {
            get { return parentTransform; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (IsNullOrDestroyed(newParent))
            {
                newParent = null;
            }
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: a transform cannot become a child of itself or of its children (" + name + ")");
                    return;
                }
            }
            if (!ReferenceEquals(newParent, null) && newParent.gameObject.isScene != gameObject.isScene)
            {
                Debug.LogError("SetParent: cannot mix a loaded asset and a scene object (" + name + " -> " + newParent.name + ")");
                return;
            }
            Vector3 worldPosition = position;
            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (!ReferenceEquals(newParent, null))
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
            }
            if (gameObject.isScene)
            {
                EngineLoop.RefreshTree(gameObject);
            }
        }

        /// <summary>Links under a parent without messages or position change (Instantiate and
        /// Resources build trees so).</summary>
        internal void AttachSilently(Transform newParent)
        {
            DetachFromParent();
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        /// <summary>Used when the object is destroyed: leaves the parent without messages.</summary>
        internal void DetachFromParent()
        {
            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children.Remove(this);
                parentTransform = null;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// On a transform without a parent this stub returns with nothing changed, whereas Unity
        /// reorders the scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (ReferenceEquals(parentTransform, null))
            {
                return;
            }
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            index = Math.Max(0, Math.Min(index, siblings.Count));
            siblings.Insert(index, this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        [SerializeField, FormerlySerializedAs("sizeDelta")]
        private Vector2 m_SizeDelta;

        internal RectTransform()
        {
        }

        /// <summary>
        /// Here anchoredPosition is only the x and y of localPosition, and GetWorldCorners centres
        /// the rect on position. Unity instead measures anchoredPosition from the anchors and
        /// places the corners using the pivot, rotation and scale.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                return new Vector2(local.x, local.y);
            }
            set
            {
                localPosition = new Vector3(value.x, value.y, localPosition.z);
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta = new Vector2(size, m_SizeDelta.y);
            }
            else
            {
                m_SizeDelta = new Vector2(m_SizeDelta.x, size);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right around the world position.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("GetWorldCorners: the array must hold four corners");
                return;
            }
            Vector3 center = position;
            float halfWidth = m_SizeDelta.x / 2f;
            float halfHeight = m_SizeDelta.y / 2f;
            fourCornersArray[0] = new Vector3(center.x - halfWidth, center.y - halfHeight, center.z);
            fourCornersArray[1] = new Vector3(center.x - halfWidth, center.y + halfHeight, center.z);
            fourCornersArray[2] = new Vector3(center.x + halfWidth, center.y + halfHeight, center.z);
            fourCornersArray[3] = new Vector3(center.x + halfWidth, center.y - halfHeight, center.z);
        }
    }
}
