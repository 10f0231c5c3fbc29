/*
 * Stand-in for the Unity engine's JsonUtility (plain, no rendering), handed on to Newtonsoft.Json
 * with Unity's rules: the serialized fields only (public, or [SerializeField], base classes
 * included; no properties), names exactly as declared, enums as numbers, objects made by their
 * parameterless constructor (any accessibility) or else uninitialized, missing keys leave the
 * field as initialized, lists replaced rather than appended to. As Unity writes them, a null
 * string is written as "", a null list as [] and a null [Serializable] object as a fresh one;
 * UnityEngine.Object references are left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// ToJson and FromJson share one Newtonsoft serializer whose UnityContractResolver decides,
    /// type by type, whether a class is written as an object of fields and which fields count:
    /// those whose type, or list element, SerializedFields.IsObjectType accepts are left out. It
    /// puts a UnityFieldValueProvider on each field, which fills nulls when writing unless the
    /// field's type refers to itself. Newtonsoft parse errors come out of FromJson as
    /// ArgumentException.
    /// </summary>
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Include,
            Culture = CultureInfo.InvariantCulture,
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (JsonTextWriter json = new JsonTextWriter(writer))
                {
                    Serializer.Serialize(json, obj, obj.GetType());
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// Unlike Unity, which accepts only object types here and throws for a primitive or array
        /// T, this stub reads those too through Newtonsoft's default contracts.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    return Serializer.Deserialize<T>(reader);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            Type element;
            if (SerializedFields.IsLeafType(objectType)
                || SerializedFields.TryGetListElement(objectType, out element)
                || objectType == typeof(object)
                || objectType.Assembly == typeof(object).Assembly
                || objectType.IsInterface
                || objectType.IsAbstract
                || (objectType.Namespace != null && objectType.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                return base.CreateContract(objectType);
            }
            // every other class or struct is an object of fields, even if it is enumerable
            return CreateObjectContract(objectType);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            contract.OverrideCreator = null;
            contract.DefaultCreator = () => Object.CreateInstanceOf(objectType);
            contract.DefaultCreatorNonPublic = false;
            return contract;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (FieldInfo field in SerializedFields.Of(objectType))
            {
                Type type = field.FieldType;
                Type element;
                if (SerializedFields.TryGetListElement(type, out element))
                {
                    type = element;
                }
                if (!SerializedFields.IsObjectType(type))
                {
                    members.Add(field);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            FieldInfo field = (FieldInfo)member;
            property.PropertyName = field.Name;
            property.Readable = true;
            property.Writable = true;
            property.ValueProvider = new UnityFieldValueProvider(field);
            return property;
        }
    }

    internal sealed class UnityFieldValueProvider : IValueProvider
    {
        private readonly FieldInfo field;
        private readonly bool fillNull;

        public UnityFieldValueProvider(FieldInfo field)
        {
            this.field = field;
            fillNull = !refersToItself(field.FieldType);
        }

        public object GetValue(object target)
        {
            object value = field.GetValue(target);
            if (value != null || !fillNull)
            {
                return value;
            }
            Type type = field.FieldType;
            Type element;
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (SerializedFields.TryGetListElement(type, out element))
            {
                return SerializedFields.CreateEmptyList(type);
            }
            if (SerializedFields.IsSerializableClass(type))
            {
                return Object.CreateInstanceOf(type);
            }
            return null;
        }

        public void SetValue(object target, object value)
        {
            field.SetValue(target, value);
        }

        /// <summary>A class with a field of its own type would be written without end if nulls
        /// were filled.</summary>
        private static bool refersToItself(Type type)
        {
            if (!SerializedFields.IsSerializableClass(type))
            {
                return false;
            }
            foreach (FieldInfo inner in SerializedFields.Of(type))
            {
                Type innerType = inner.FieldType;
                Type element;
                if (SerializedFields.TryGetListElement(innerType, out element))
                {
                    innerType = element;
                }
                if (innerType.IsAssignableFrom(type) || type.IsAssignableFrom(innerType))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
