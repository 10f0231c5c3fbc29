/*
 * Gives a static entry point for a collapsible section named by an id and a label, backed by one
 * shared instance that holds a style and a string-to-bool map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.util
{
    public class EditorFoldoutHelper
    {
        private static EditorFoldoutHelper instance = null;

        public static EditorFoldoutHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EditorFoldoutHelper();
                }

                return instance;
            }
        }

        private GUIStyle style = null;
        private Dictionary<string, bool> data = new Dictionary<string, bool>();

        public EditorFoldoutHelper()
        {
        }

        public static bool Foldout(string _id, string _name, bool _default = false)
        {
            return Instance.Foldout_internal(_id, _name, _default);
        }

        public bool Foldout_internal(string _id, string _name, bool _default)
        {
            // Returns false for every id, name and default, so callers always see the section as
            // closed.
            return false;
        }
    }
}
