/*
 * Small helpers for placing UI elements across different parents.
 */
using UnityEngine;

namespace aldetor.util
{
    public static class UiUtil
    {
        /// <summary>
        /// The position in _layer's own space of the world position _pos, e.g. to place an element
        /// that lives in _layer over one that lives elsewhere.
        /// </summary>
        public static Vector2 ConvertParents(RectTransform _layer, Vector3 _pos)
        {
            Vector3 layerPos = _layer.position;
            return new Vector2(_pos.x - layerPos.x, _pos.y - layerPos.y);
        }
    }
}
