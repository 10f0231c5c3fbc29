/*
 * Static checks that log Unity warnings and return false on failure instead of throwing. They
 * cover missing references, duplicate ids across all loaded objects of a type, malformed link
 * strings and fields marked with NotNullAttribute. Warnings carry a context object so the console
 * can point at the offending object, and LogWarning climbs to the root GameObject for that
 * context. checkLink and checkAttributes report through the caller's ISanityCheckLogger, while the
 * other checks call Debug.LogWarning directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using aldetor.util;
using aldetor.datatypes;

namespace aldetor.sanitycheck
{
    public class SanityCheckUtil
    {
        /// <summary>
        /// Maps an object to the id string that checkDuplicates compares.
        /// </summary>
        public delegate string idExtractor<T>(T _obj) where T : UnityEngine.Object;


        public static bool checkNotNull(UnityEngine.Object _unityObject, UnityEngine.Object _obj, string _name)
        {
            // Unity's overloaded equality also treats destroyed objects as null here.
            if (_obj == null)
            {
                MonoBehaviour mb = _unityObject as MonoBehaviour;
                GameObject go = null;
                if (mb != null)
                {
                    go = mb.gameObject;
                }
                // When there is a GameObject it is passed as context, so selecting the warning
                // highlights it.
                Debug.LogWarning(_unityObject.GetType().Name + " has no " + _name + " assigned!", go);
                return false;
            }
            return true;
        }

        public static bool checkDuplicates<T>(idExtractor<T> _idExtractor) where T : UnityEngine.Object
        {
            bool allesOk = true;

            // FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
            // active scene objects.
            T[] objects = Resources.FindObjectsOfTypeAll<T>();
            Dictionary<string, T> dic = new Dictionary<string, T>();

            for (int i = 0; i < objects.Length; ++i)
            {
                T curObject = objects[i];
                string id = _idExtractor(curObject);

                // The first object seen with an id is kept. Each later object with that id fails
                // the check and is logged next to the kept one, so three objects sharing an id
                // produce two warnings.
                if (!dic.ContainsKey(id))
                {
                    dic.Add(id, curObject);
                    continue;
                }
                allesOk = false;

                Debug.LogWarning("Found duplicate id of type: " + typeof(T) + "  id: " + id);
                LogWarning("First occurence: " + curObject.name, curObject);
                LogWarning("Second occurence: " + dic[id].name, dic[id]);
            }
            return allesOk;
        }

        public static bool checkLink(string _link, string _name, UnityEngine.Object _obj, ISanityCheckLogger _log)
        {
            bool allesOk = true;
            // A null or empty link fails without the space test, while a link such as "a b" fails
            // because of its space.
            if (string.IsNullOrEmpty(_link))
            {
                allesOk = false;
                _log.Log("Link " + _name + " is empty.", _obj);
            }
            else
            {
                if (_link.Contains(" "))
                {
                    allesOk = false;
                    _log.Log("Link " + _name + " contains spaces.", _obj);
                }
            }
            return allesOk;
        }

        public static void LogWarning(string _text, UnityEngine.Object _obj)
        {
            MonoBehaviour mono = _obj as MonoBehaviour;
            if (mono != null)
            {
                GameObject go = mono.gameObject;
                // Walks up to the top-level parent, so the context is the root of the hierarchy.
                while (go.transform.parent != null)
                {
                    go = go.transform.parent.gameObject;
                }
                Debug.LogWarning(_text, go);
            }
            else
            {
                Debug.LogWarning(_text, _obj);
            }
        }

        public static bool checkAttributes(UnityEngine.Object _obj, ISanityCheckLogger _log)
        {
            bool allesOk = true;
            Type type = _obj.GetType();
            // Reflection reads the public and non-public instance fields of the runtime type;
            // GetFields does not return private fields declared in base classes.
            FieldInfo[] finfos = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (var fi in finfos)
            {
                var custAttr = fi.GetCustomAttributes(typeof(NotNullAttribute), true);
                if (custAttr.Length > 0)
                {
                    // Every marked field is checked and logged, so one call reports all failures
                    // rather than stopping at the first.
                    var val = fi.GetValue(_obj);
                    if (val == null)
                    {
                        allesOk = false;
                        _log.Log(type.Name + "::" + fi.Name + " is not allowed to be null!", _obj);
                    }
                    else if (val.GetType().IsSubclassOf(typeof(Component)))
                    {
                        // The cast and the comparison go through Unity's overloaded equality, so a
                        // destroyed or missing component counts as null even though the field
                        // holds a reference.
                        Component c = val as Component;
                        if (c == null)
                        {
                            allesOk = false;
                            _log.Log(type.Name + "::" + fi.Name + " is not allowed to be null!", _obj);
                        }
                    }
                    else if (val.GetType().IsSubclassOf(typeof(UnityEngine.Object)))
                    {
                        UnityEngine.Object c = val as UnityEngine.Object;
                        // The implicit bool conversion of UnityEngine.Object is false for
                        // destroyed objects.
                        if (!c)
                        {
                            allesOk = false;
                            _log.Log(type.Name + "::" + fi.Name + " is not allowed to be null!", _obj);
                        }
                    }
                    else if (val is GameObject)
                    {
                        GameObject c = val as GameObject;
                        if (!c)
                        {
                            allesOk = false;
                            _log.Log(type.Name + "::" + fi.Name + " is not allowed to be null!", _obj);
                        }
                    }
                }
            }
            return allesOk;
        }
    }
}
