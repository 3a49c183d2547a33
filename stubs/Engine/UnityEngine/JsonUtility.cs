// Stand-in for the game engine's JsonUtility: public and [SerializeField] fields only, nested
// [Serializable] types, lists and arrays, vectors as {x,y,z}, enums as numbers, and
// ISerializationCallbackReceiver; no properties, no dictionaries, no Newtonsoft attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType(), 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JToken token = Parse(json);
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            // Any type is created here, MonoBehaviour and ScriptableObject subclasses included,
            // whereas Unity's FromJson throws an ArgumentException for types derived from
            // UnityEngine.Object and only fills existing ones through FromJsonOverwrite.
            object target = Activator.CreateInstance(type, true);
            Read(o, target, 0);
            return target;
        }

        static JToken Parse(string json)
        {
            using var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        static JObject Write(object obj, Type type, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver) receiver.OnBeforeSerialize();
            var o = new JObject();
            foreach (FieldInfo f in Cloner.SerializedFields(type))
            {
                if (!Supported(f.FieldType)) continue;
                JToken value = WriteValue(f.GetValue(obj), f.FieldType, depth);
                if (value != null) o[f.Name] = value;
            }
            return o;
        }

        static bool Supported(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static JToken WriteValue(object value, Type type, int depth)
        {
            if (type == typeof(string)) return (string)value ?? "";
            if (type.IsEnum) return Convert.ToInt64(value);
            if (type == typeof(bool)) return (bool)value;
            if (type == typeof(float)) return (float)value;
            if (type == typeof(double)) return (double)value;
            if (type.IsPrimitive) return JToken.FromObject(value);
            if (typeof(Object).IsAssignableFrom(type)) return new JObject { ["instanceID"] = value is Object uo && uo ? uo.GetInstanceID() : 0 };
            if (depth > 10) return null;
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var array = new JArray();
                if (value != null) foreach (object item in (IEnumerable)value) array.Add(WriteValue(item, element, depth + 1));
                return array;
            }
            if (!type.IsValueType && !Serializable(type)) return null;
            if (value == null) value = Activator.CreateInstance(type, true);
            return Write(value, type, depth + 1);
        }

        static void Read(JObject o, object target, int depth)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                if (!Supported(f.FieldType) || !o.TryGetValue(f.Name, out JToken token)) continue;
                if (!f.FieldType.IsValueType && f.FieldType != typeof(string) && !f.FieldType.IsArray
                    && !(f.FieldType.IsGenericType) && !Serializable(f.FieldType)) continue;
                f.SetValue(target, ReadValue(token, f.FieldType, f.GetValue(target), depth));
            }
            if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
        }

        static object ReadValue(JToken token, Type type, object current, int depth)
        {
            if (type == typeof(string))
                return token.Type == JTokenType.Null ? null
                    : token.Type == JTokenType.Float ? ((double)token).ToString(CultureInfo.InvariantCulture) : token.ToString();
            if (type.IsEnum) return Enum.ToObject(type, token.Type == JTokenType.Integer ? (long)token : 0);
            if (type.IsPrimitive)
            {
                if (token.Type == JTokenType.Null || token.Type == JTokenType.Object || token.Type == JTokenType.Array) return current;
                return Convert.ChangeType(type == typeof(bool) ? (object)(bool)token : ((JValue)token).Value, type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type)) return current;
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (token is JArray array)
                    foreach (JToken item in array) list.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth + 1));
                if (!type.IsArray) return list;
                Array result = Array.CreateInstance(element, list.Count);
                list.CopyTo(result, 0);
                return result;
            }
            if (!(token is JObject o) || depth > 10) return current;
            object target = current ?? Activator.CreateInstance(type, true);
            Read(o, target, depth + 1);
            return target;
        }
    }
}
