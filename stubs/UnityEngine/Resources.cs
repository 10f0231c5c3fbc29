/*
 * Stand-in for the Unity engine's Resources (plain, no rendering): what Unity does when it loads
 * a prefab or an asset. Resources.Load reads <AppContext.BaseDirectory>/Resources/<path>.json:
 *
 *   asset  (ScriptableObject, AnimationClip, Sprite, ...): an object of serialized fields; an
 *          optional "$type" (full type name) picks a subclass; the name is the last path segment.
 *   prefab (GameObject or a Component type):
 *          { "name": "...", "active": true,
 *            "components": [ { "$type": "Full.Type.Name", <serialized fields> } ],
 *            "children": [ <same shape> ] }
 *          Every GameObject has its RectTransform; a Transform entry in "components" sets its
 *          values.
 *
 * Field values follow JsonUtility's rules; a field may also be found under a FormerlySerializedAs
 * name. A string given for a UnityEngine.Object field is a reference: "#" is the prefab root,
 * "#A/B" the object at that name path in the same prefab, anything else the Resources path of
 * another asset or prefab. After loading, the view where art is missing is filled in: a null
 * Object field of the project's types gets a blank placeholder named after the field (a child
 * GameObject with the component, an empty child, its transform, a blank ScriptableObject, Sprite,
 * AnimationClip or AudioClip; abstract types stay null), a null [Serializable] object a fresh one,
 * a null list an empty one, a null string "", and an empty [UUID] string a new unique id.
 * Loaded objects are assets: they never get lifecycle messages; Instantiate makes scene copies.
 * In a field typed Object, "path:Type" is that component of the prefab (Unity keeps the component
 * itself there, as in the tutorial commands' object lists).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>All live (not destroyed) loaded assets and scene objects of the type.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.LiveObjectsOfType<T>().ToArray();
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path) || type == null)
            {
                return null;
            }
            string key = path.Replace('\\', '/').Trim().TrimStart('/');
            Object loaded;
            if (!cache.TryGetValue(key, out loaded) || loaded.destroyed)
            {
                loaded = ResourceLoader.LoadFile(key, type, cache);
                if (ReferenceEquals(loaded, null))
                {
                    return null;
                }
            }
            return ResourceLoader.AsType(loaded, type);
        }
    }

    internal static class ResourceLoader
    {
        private const int MaxPlaceholderDepth = 8;

        private sealed class Context
        {
            public string path;
            public GameObject root;
        }

        internal static Object AsType(Object loaded, Type type)
        {
            if (loaded is GameObject go)
            {
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    return go;
                }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    return go.GetComponent(type);
                }
                return null;
            }
            return type.IsInstanceOfType(loaded) ? loaded : null;
        }

        internal static Object LoadFile(string path, Type requested, Dictionary<string, Object> cache)
        {
            string file = findFile(path);
            if (file == null)
            {
                return null;
            }
            JObject json;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    json = JToken.ReadFrom(reader) as JObject;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot read " + file + ": " + e.Message);
                return null;
            }
            if (json == null)
            {
                Debug.LogError("Resources: " + file + " does not hold a JSON object");
                return null;
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Context context = new Context { path = path };

            if (isPrefabRequest(requested, json))
            {
                List<KeyValuePair<Component, JObject>> values = new List<KeyValuePair<Component, JObject>>();
                GameObject root = buildObject(json, null, name, values, context);
                context.root = root;
                cache[path] = root;
                foreach (KeyValuePair<Component, JObject> pair in values)
                {
                    populate(pair.Key, pair.Value, context);
                }
                List<Component> components = new List<Component>();
                collectComponents(root, components);
                foreach (Component component in components)
                {
                    fillDefaults(component, component.gameObject, new List<Type> { component.GetType() }, 0, true);
                }
                return root;
            }

            Type type = requested;
            string typeName = (string)json["$type"];
            if (!string.IsNullOrEmpty(typeName))
            {
                Type named = TypeResolver.Find(typeName);
                if (named != null && requested.IsAssignableFrom(named))
                {
                    type = named;
                }
                else
                {
                    Debug.LogWarning("Resources: " + path + ": $type " + typeName + " is not a " + requested.FullName);
                }
            }
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                Debug.LogWarning("Resources: " + path + ": cannot make an asset of type " + type.FullName);
                return null;
            }
            // No OnEnable is sent to a loaded ScriptableObject asset in this stub, unlike Unity,
            // which calls OnEnable on a ScriptableObject when it is loaded.
            Object asset = (Object)Object.CreateInstanceOf(type);
            asset.name = name;
            cache[path] = asset;
            populate(asset, json, context);
            fillDefaults(asset, null, new List<Type> { type }, 0, true);
            return asset;
        }

        private static bool isPrefabRequest(Type requested, JObject json)
        {
            if (typeof(GameObject).IsAssignableFrom(requested) || typeof(Component).IsAssignableFrom(requested))
            {
                return true;
            }
            if (requested == typeof(Object))
            {
                return json["components"] != null || json["children"] != null;
            }
            return false;
        }

        private static string findFile(string path)
        {
            string directory = Path.Combine(AppContext.BaseDirectory, "Resources");
            string exact = Path.Combine(directory, path + ".json");
            if (File.Exists(exact))
            {
                return exact;
            }
            // Unity's Resources paths are not case-sensitive.
            string[] segments = (path + ".json").Split('/');
            string current = directory;
            for (int i = 0; i < segments.Length; i++)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool last = i == segments.Length - 1;
                string match = null;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), segments[i], StringComparison.OrdinalIgnoreCase))
                    {
                        match = entry;
                        break;
                    }
                }
                if (match == null)
                {
                    return null;
                }
                current = match;
            }
            return current;
        }

        /* prefab trees */

        private static GameObject buildObject(JObject json, Transform parent, string defaultName, List<KeyValuePair<Component, JObject>> values, Context context)
        {
            string name = json["name"] != null && json["name"].Type == JTokenType.String ? (string)json["name"] : defaultName;
            GameObject go = new GameObject(name, false);
            if (json["active"] != null && json["active"].Type == JTokenType.Boolean)
            {
                go.SetActiveSilently((bool)json["active"]);
            }
            if (!ReferenceEquals(parent, null))
            {
                go.transform.AttachSilently(parent);
            }
            if (json["components"] is JArray components)
            {
                foreach (JToken entry in components)
                {
                    JObject componentJson = entry as JObject;
                    if (componentJson == null)
                    {
                        continue;
                    }
                    string typeName = (string)componentJson["$type"];
                    Type type = TypeResolver.Find(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Debug.LogWarning("Resources: " + context.path + ": unknown component type " + typeName);
                        continue;
                    }
                    Component component = go.AddComponent(type);
                    values.Add(new KeyValuePair<Component, JObject>(component, componentJson));
                }
            }
            if (json["children"] is JArray children)
            {
                foreach (JToken entry in children)
                {
                    if (entry is JObject childJson)
                    {
                        buildObject(childJson, go.transform, "GameObject", values, context);
                    }
                }
            }
            return go;
        }

        private static void collectComponents(GameObject go, List<Component> result)
        {
            result.AddRange(go.components);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                collectComponents(go.transform.GetChild(i).gameObject, result);
            }
        }

        /* field values */

        private static void populate(object target, JObject json, Context context)
        {
            foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
            {
                JToken token = null;
                foreach (string name in SerializedFields.NamesOf(field))
                {
                    if (json.TryGetValue(name, out token))
                    {
                        break;
                    }
                }
                if (token == null)
                {
                    continue;
                }
                field.SetValue(target, readValue(field.FieldType, token, field.GetValue(target), context));
            }
        }

        private static object readValue(Type type, JToken token, object current, Context context)
        {
            if (SerializedFields.IsObjectType(type))
            {
                return resolveReference(type, token, context);
            }
            if (token.Type == JTokenType.Null)
            {
                return type.IsValueType ? current : null;
            }
            Type element;
            if (SerializedFields.TryGetListElement(type, out element))
            {
                JArray array = token as JArray;
                if (array == null)
                {
                    return current;
                }
                List<object> items = new List<object>();
                foreach (JToken item in array)
                {
                    items.Add(readValue(element, item, null, context));
                }
                return SerializedFields.MakeList(type, items);
            }
            if (SerializedFields.IsLeafType(type))
            {
                try
                {
                    return token.ToObject(type, JsonUtility.Serializer);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Resources: " + context.path + ": cannot read " + token + " as " + type.Name + ": " + e.Message);
                    return current;
                }
            }
            if (SerializedFields.IsSerializableClass(type) && token is JObject json)
            {
                object instance = current ?? Object.CreateInstanceOf(type);
                populate(instance, json, context);
                return instance;
            }
            return current;
        }

        private static Object resolveReference(Type type, JToken token, Context context)
        {
            if (token.Type != JTokenType.String)
            {
                return null;
            }
            string reference = (string)token;
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            if (reference[0] != '#')
            {
                int colon = reference.LastIndexOf(':');
                Type component = colon > 0 ? TypeResolver.Find(reference.Substring(colon + 1)) : null;
                if (component != null && type.IsAssignableFrom(component))
                {
                    return Resources.Load(reference.Substring(0, colon), component);
                }
                return Resources.Load(reference, type);
            }
            if (ReferenceEquals(context.root, null))
            {
                Debug.LogWarning("Resources: " + context.path + ": " + reference + " points into a prefab, but this is an asset");
                return null;
            }
            GameObject go = findByPath(context.root, reference.Substring(1));
            if (ReferenceEquals(go, null))
            {
                Debug.LogWarning("Resources: " + context.path + ": no object at " + reference);
                return null;
            }
            return AsType(go, type);
        }

        private static GameObject findByPath(GameObject root, string path)
        {
            GameObject current = root;
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                GameObject next = null;
                for (int i = 0; i < current.transform.childCount; i++)
                {
                    GameObject child = current.transform.GetChild(i).gameObject;
                    if (child.name == segment)
                    {
                        next = child;
                        break;
                    }
                }
                if (ReferenceEquals(next, null))
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /* blanks where the data gives nothing */

        private static void fillDefaults(object target, GameObject owner, List<Type> typePath, int classDepth, bool placeholders)
        {
            foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                Type element;
                if (SerializedFields.IsObjectType(type))
                {
                    // The engine's own references (an Image's sprite...) may stay empty.
                    if (placeholders && ReferenceEquals(value, null) && !isEngineType(field.DeclaringType))
                    {
                        // Unity leaves an unassigned object reference null when it deserializes;
                        // this stub puts a blank placeholder there instead.
                        Object placeholder = makePlaceholder(type, field.Name, owner, typePath);
                        if (!ReferenceEquals(placeholder, null))
                        {
                            field.SetValue(target, placeholder);
                        }
                    }
                }
                else if (type == typeof(string))
                {
                    string text = (string)value;
                    if (string.IsNullOrEmpty(text) && SerializedFields.HasAttributeNamed(field, "UUIDAttribute"))
                    {
                        field.SetValue(target, Guid.NewGuid().ToString());
                    }
                    else if (text == null)
                    {
                        field.SetValue(target, string.Empty);
                    }
                }
                else if (SerializedFields.TryGetListElement(type, out element))
                {
                    if (value == null)
                    {
                        field.SetValue(target, SerializedFields.CreateEmptyList(type));
                    }
                    else if (!element.IsValueType && SerializedFields.IsSerializableClass(element) && classDepth < SerializedFields.MaxClassDepth)
                    {
                        foreach (object item in (System.Collections.IEnumerable)value)
                        {
                            if (item != null)
                            {
                                fillDefaults(item, owner, typePath, classDepth + 1, false);
                            }
                        }
                    }
                }
                else if (SerializedFields.IsSerializableClass(type) && classDepth < SerializedFields.MaxClassDepth)
                {
                    if (value == null)
                    {
                        value = Object.CreateInstanceOf(type);
                    }
                    fillDefaults(value, owner, typePath, classDepth + 1, placeholders);
                    field.SetValue(target, value);
                }
            }
        }

        private static bool isEngineType(Type type)
        {
            string ns = type.Namespace;
            return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal));
        }

        private static Object makePlaceholder(Type type, string name, GameObject owner, List<Type> typePath)
        {
            if (type.IsAbstract || type.IsInterface || type == typeof(Object) || type == typeof(Component)
                || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject))
            {
                return null;
            }
            if (typePath.Count >= MaxPlaceholderDepth)
            {
                return null;
            }
            foreach (Type onPath in typePath)
            {
                if (type.IsAssignableFrom(onPath))
                {
                    return null;
                }
            }
            List<Type> path = new List<Type>(typePath) { type };
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, false);
                if (!ReferenceEquals(owner, null))
                {
                    go.transform.AttachSilently(owner.transform);
                }
                if (type == typeof(GameObject))
                {
                    return go;
                }
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    return go.transform;
                }
                Component component = go.AddComponent(type);
                if (ReferenceEquals(component, null))
                {
                    return null;
                }
                fillDefaults(component, go, path, 0, true);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = (ScriptableObject)Object.CreateInstanceOf(type);
                asset.name = name;
                fillDefaults(asset, null, path, 0, true);
                return asset;
            }
            Object blank = (Object)Object.CreateInstanceOf(type);
            blank.name = name;
            return blank;
        }
    }

    /// <summary>Finds a type by its full name (Outer+Inner or Outer.Inner) in all loaded
    /// assemblies, else by its simple name when that is unique in the project.</summary>
    internal static class TypeResolver
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Type found;
            if (cache.TryGetValue(name, out found))
            {
                return found;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                found = assembly.GetType(name, false);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                Type bySimpleName = null;
                int simpleMatches = 0;
                foreach (Assembly assembly in assemblies)
                {
                    if (assembly.IsDynamic || assembly == typeof(object).Assembly || assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    foreach (Type type in loadableTypes(assembly))
                    {
                        if (type.FullName != null && type.FullName.Replace('+', '.') == name)
                        {
                            found = type;
                            break;
                        }
                        if (type.Name == name)
                        {
                            bySimpleName = type;
                            simpleMatches++;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found == null && simpleMatches == 1)
                {
                    found = bySimpleName;
                }
            }
            if (found != null)
            {
                cache[name] = found;
            }
            return found;
        }

        private static Type[] loadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
