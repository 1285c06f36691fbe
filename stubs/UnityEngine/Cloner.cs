// Stand-in for Unity's Instantiate copy (UnityEngine): deep copy of a GameObject tree and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("Instantiate needs an object to copy, and got none.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, o => o);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var outer = PlayerLoop.BeginDefer();
            try
            {
                var root = CopyTree(go, map);
                root.name = go.name + "(Clone)";
                Func<Object, Object> remap = o => o != null && map.TryGetValue(o, out var c) ? c : o;
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src) CopyFields(src, pair.Value, remap);
                var t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                if (placed) { t.position = position; t.rotation = rotation; }
                else if (parent == null) { t.position = go.transform.position; t.rotation = go.transform.rotation; }
                return map[original];
            }
            finally { PlayerLoop.EndDefer(outer); }
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag };
            dst.m_activeSelf = src.m_activeSelf;
            map[src] = dst;
            foreach (var c in src.m_components.Where(c => !c.m_destroyed))
                map[c] = dst.AddComponent(c.GetType());
            foreach (var child in src.transform.m_children.ToArray())
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        // Serialized fields: Unity's rules for script types; every non-[NonSerialized] field for stand-in (stubs) types.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                bool stub = t.Assembly == s_stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        list.Add(f);
                }
            }
            return s_fields[type] = list.ToArray();
        }

        // A deserialized script never holds null in a serialized string, list, array or plain class field.
        internal static void FillSerializedDefaults(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || t.Assembly == s_stubs || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.GetConstructor(Type.EmptyTypes) != null && !typeof(UnityEventBase).IsAssignableFrom(t)) f.SetValue(target, Activator.CreateInstance(t));
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            // Any class from the stubs assembly counts as serializable here even without
            // [Serializable], which Unity requires for a plain class.
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == s_stubs;
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            if (++s_depth > 32) { s_depth--; return; } // guards against cyclic plain-object graphs
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), remap);
                if (v != Skip) f.SetValue(dst, v);
            }
            s_depth--;
        }

        static int s_depth;
        static readonly object Skip = new object(); // a value that cannot be copied: the copy keeps its own

        static object CopyValue(object v, Func<Object, Object> remap)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return remap(o);
                case string _: return v;
                case UnityEventBase e: return e.CloneWith(remap);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), remap), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, remap));
                    return list;
                // Unity never serializes dictionaries; here a dictionary is copied entry by entry,
                // with its keys copied too.
                case IDictionary d when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
                    var dict = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry x in d) dict[CopyValue(x.Key, remap)] = CopyValue(x.Value, remap);
                    return dict;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || Plain(t)) return v;
            if (t.IsValueType) return CopyStruct(v, remap);
            if (!Serializable(t) || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null) return Skip;
            var copy = Activator.CreateInstance(t, true);
            CopyFields(v, copy, remap);
            return copy;
        }

        static object CopyStruct(object v, Func<Object, Object> remap)
        {
            // v is already a boxed copy: its fields are set in place.
            foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && CopyValue(f.GetValue(v), remap) is var x && x != Skip) f.SetValue(v, x);
            return v;
        }

        // Value types with only primitive/enum fields (vectors, colours, rects) need no deep copy.
        static readonly Dictionary<Type, bool> s_plain = new Dictionary<Type, bool>();
        static bool Plain(Type t)
        {
            if (!t.IsValueType) return false;
            if (s_plain.TryGetValue(t, out var p)) return p;
            s_plain[t] = true;
            return s_plain[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .All(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || Plain(f.FieldType));
        }
    }
}
