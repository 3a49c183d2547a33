// Stand-in for the game engine's Instantiate: copies an object's whole tree and each component's
// serialized fields (public or [SerializeField]); references into the copied tree point at the
// copies, others stay; [Serializable] values, lists and arrays are copied, not shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject's tree or a ScriptableObject by reflection. CopyTree adds a matching
    /// component for each original and records original-to-copy pairs in a map. Each mapped
    /// component's serialized fields then pass through CopyValue, which swaps any reference found
    /// in the map for its copy. The building counter keeps Sync from waking anything until the copy
    /// is wired.
    /// </summary>
    internal static class Cloner
    {
        internal static int building;

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original is ScriptableObject)
            {
                var copyAsset = (T)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copyAsset, new Dictionary<object, object>(), 0);
                copyAsset.name = original.name + "(Clone)";
                return copyAsset;
            }
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            building++;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    Vector3 position = copy.transform.localPosition;
                    copy.transform.SetParent(parent, false);
                    if (worldPositionStays) copy.transform.position = position;
                }
            }
            finally { building--; }
            EngineLoop.Sync(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            if (!source.activeSelf) copy.SetActive(false);
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                if (!child.destroyed) CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
            // In this stub, delegate fields are copied, and each listener is retargeted at the
            // copy when its target, or an object its closure captures, is in the map. Unity does
            // not serialize delegates, so its copy keeps only what the field initializer sets.
            if (typeof(Delegate).IsAssignableFrom(type)) return CopyDelegate((Delegate)value, map);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return value;
            if (depth > 10) return value;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                var source = (Array)value ?? Array.CreateInstance(element, 0);
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (value != null) foreach (object item in (IList)value) list.Add(CopyValue(item, element, map, depth + 1));
                return list;
            }
            if (type.IsValueType)
            {
                if (value == null) return null;
                object boxed = value;
                foreach (FieldInfo f in SerializedFields(type)) f.SetValue(boxed, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
                return boxed;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsAbstract || type.IsInterface) return value;
            if (value == null && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null) return null;
            object copy = Activator.CreateInstance(value?.GetType() ?? type, true);
            if (value != null) CopyFields(value, copy, map, depth + 1);
            // Dictionary entries are carried over here, with keys and values as they are; Unity
            // does not serialize dictionaries.
            if (value is IDictionary dictionary)
                foreach (DictionaryEntry e in dictionary) ((IDictionary)copy)[e.Key] = e.Value;
            return copy;
        }

        /// <summary>A listener on an object of the copied tree (or a closure over one) calls the copy.</summary>
        static Delegate CopyDelegate(Delegate value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Delegate result = null;
            foreach (Delegate d in value.GetInvocationList())
            {
                object target = d.Target;
                if (target is Object o && map.TryGetValue(o, out object mapped)) target = mapped;
                else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
                {
                    object closure = Activator.CreateInstance(target.GetType());
                    foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        object v = f.GetValue(target);
                        f.SetValue(closure, v != null && map.TryGetValue(v, out object m) ? m : v);
                    }
                    target = closure;
                }
                result = Delegate.Combine(result, target == null ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return result;
        }
    }
}
