// Stand-in for Unity's prefab deserialization (UnityEngine): builds asset GameObjects from the JSON views (format in README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static Dictionary<string, List<Type>> s_types;
        static readonly HashSet<string> s_loading = new HashSet<string>();

        sealed class Ctx
        {
            public string file;
            public readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
            public readonly List<(Component, JsonElement)> fills = new List<(Component, JsonElement)>();
            public void Error(string key, string problem) => Debug.LogError($"{file}: '{key}': {problem}");
        }

        internal static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (s_types == null || pass == 1)
                {
                    s_types = new Dictionary<string, List<Type>>();
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] ts;
                        try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                        foreach (var t in ts.Where(t => typeof(Object).IsAssignableFrom(t)))
                            foreach (var key in new[] { t.Name, t.FullName }.Distinct())
                                (s_types.TryGetValue(key, out var l) ? l : s_types[key] = new List<Type>()).Add(t);
                    }
                }
                if (s_types.TryGetValue(name, out var found)) return found.Count == 1 ? found[0] : null;
            }
            return null;
        }

        internal static GameObject Load(string file)
        {
            if (!s_loading.Add(file)) throw new InvalidOperationException($"{file}: view refers to itself");
            bool outer = PlayerLoop.s_buildingAssets;
            PlayerLoop.s_buildingAssets = true;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                var ctx = new Ctx { file = file };
                var root = Build(doc.RootElement, null, "", ctx, Path.GetFileNameWithoutExtension(file));
                foreach (var (c, e) in ctx.fills) SetMembers(c, e, ctx);
                return root;
            }
            finally { PlayerLoop.s_buildingAssets = outer; s_loading.Remove(file); }
        }

        static GameObject Build(JsonElement e, Transform parent, string path, Ctx ctx, string defaultName)
        {
            string name = e.TryGetProperty("name", out var n) ? n.GetString() : defaultName;
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            ctx.paths.TryAdd(path == "" ? "/" : path, go);
            foreach (var p in e.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name": break;
                    case "active": go.m_activeSelf = p.Value.GetBoolean(); break;
                    case "tag": go.tag = p.Value.GetString(); break;
                    case "components":
                        foreach (var c in p.Value.EnumerateArray())
                        {
                            string tn = c.TryGetProperty("$type", out var tv) ? tv.GetString() : null;
                            var type = tn == null ? null : FindType(tn);
                            if (type == null || !typeof(Component).IsAssignableFrom(type)) { ctx.Error(path + "/$type", $"unknown or ambiguous component type '{tn}'"); continue; }
                            var comp = go.AddComponent(type);
                            if (type.Assembly != typeof(Component).Assembly) Cloner.FillSerializedDefaults(comp);
                            if (c.TryGetProperty("$enabled", out var en) && comp is Behaviour b) b.enabled = en.GetBoolean();
                            ctx.fills.Add((comp, c));
                        }
                        break;
                    case "children":
                        foreach (var c in p.Value.EnumerateArray())
                        {
                            string cn = c.TryGetProperty("name", out var cnv) ? cnv.GetString() : "GameObject";
                            Build(c, go.transform, path + "/" + cn, ctx, cn);
                        }
                        break;
                    default: ctx.Error(path + "/" + p.Name, "unknown key of an object"); break;
                }
            }
            return go;
        }

        /// <summary>
        /// Unity restores only serialized fields, which are public or marked SerializeField. This
        /// loader sets any instance field of that name, public or private, searching up the base
        /// types, and falls back to a property, which Unity's deserializer never sets.
        /// </summary>
        static void SetMembers(object target, JsonElement obj, Ctx ctx)
        {
            var type = target.GetType();
            foreach (var p in obj.EnumerateObject())
            {
                if (p.Name.StartsWith("$")) continue;
                FieldInfo field = null; PropertyInfo prop = null;
                for (var t = type; t != null && field == null && prop == null; t = t.BaseType)
                {
                    field = t.GetField(p.Name, All);
                    prop = field == null ? t.GetProperty(p.Name, All) : null;
                }
                if (field == null && prop == null) { ctx.Error(p.Name, $"{type.Name} has no field or property of that name"); continue; }
                var mt = field?.FieldType ?? prop.PropertyType;
                object current = field != null ? field.GetValue(target) : prop.CanRead ? prop.GetValue(target) : null;
                if (!Convert(p.Value, mt, current, ctx, p.Name, out var value)) continue;
                if (field != null) field.SetValue(target, value);
                else if (prop.CanWrite) prop.SetValue(target, value);
                else if (!ReferenceEquals(value, current)) ctx.Error(p.Name, "property cannot be set");
            }
        }

        static float F(JsonElement a, int i) => (float)a[i].GetDouble();

        static bool Convert(JsonElement v, Type t, object current, Ctx ctx, string key, out object value)
        {
            value = null;
            try
            {
                if (v.ValueKind == JsonValueKind.Null) return !t.IsValueType;
                if (t == typeof(string)) { value = v.GetString(); return true; }
                if (t == typeof(bool)) { value = v.GetBoolean(); return true; }
                if (t.IsEnum) { value = v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString()); return true; }
                if (t.IsPrimitive) { value = System.Convert.ChangeType(v.GetDouble(), t); return true; }
                if (t == typeof(object)) { value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? (object)(float)v.GetDouble() : v.GetBoolean(); return true; }
                int len = v.ValueKind == JsonValueKind.Array ? v.GetArrayLength() : 0;
                if (t == typeof(Vector2)) { value = new Vector2(F(v, 0), F(v, 1)); return true; }
                if (t == typeof(Vector3)) { value = new Vector3(F(v, 0), F(v, 1), len > 2 ? F(v, 2) : 0); return true; }
                if (t == typeof(Vector4)) { value = new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3)); return true; }
                if (t == typeof(Quaternion)) { value = len == 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2)); return true; }
                if (t == typeof(Color)) { value = new Color(F(v, 0), F(v, 1), F(v, 2), len > 3 ? F(v, 3) : 1f); return true; }
                if (t == typeof(Rect)) { value = new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3)); return true; }
                if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, ctx, key, out value);
                if (typeof(UnityEventBase).IsAssignableFrom(t))
                {
                    var ev = (UnityEventBase)current ?? (UnityEventBase)Activator.CreateInstance(t, true);
                    foreach (var call in v.EnumerateArray()) AddCall(ev, call, ctx, key);
                    value = ev;
                    return true;
                }
                if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    int i = 0;
                    foreach (var x in v.EnumerateArray())
                        if (Convert(x, et, null, ctx, $"{key}[{i++}]", out var xv)) list.Add(xv);
                    if (!t.IsArray) { value = list; return true; }
                    var arr = Array.CreateInstance(et, list.Count);
                    list.CopyTo(arr, 0);
                    value = arr;
                    return true;
                }
                if (v.ValueKind == JsonValueKind.Object && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)))
                {
                    value = current ?? Activator.CreateInstance(t, true); // a boxed struct is changed in place, then set back
                    SetMembers(value, v, ctx);
                    return true;
                }
                ctx.Error(key, $"cannot set a value of type {t.Name} from JSON {v.ValueKind}");
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                ctx.Error(key, $"bad value for {t.Name}: {ex.Message}");
            }
            return false;
        }

        static bool Reference(string path, Type t, Ctx ctx, string key, out object value)
        {
            value = null;
            GameObject go;
            if (path.StartsWith("/"))
            {
                if (!ctx.paths.TryGetValue(path, out go)) { ctx.Error(key, $"no object at path '{path}' in this file"); return false; }
            }
            else if (t == typeof(GameObject) || t == typeof(Object) || typeof(Component).IsAssignableFrom(t))
            {
                go = Resources.Load(path, typeof(GameObject)) as GameObject;
                if (go == null) { ctx.Error(key, $"no view '{path}' under Resources"); return false; }
            }
            else { value = Resources.Load(path, t); return true; } // art: placeholder when missing
            if (t == typeof(GameObject) || t == typeof(Object)) { value = go; return true; }
            value = go.GetComponent(t);
            if (value == null) { ctx.Error(key, $"'{path}' has no {t.Name}"); return false; }
            return true;
        }

        static void AddCall(UnityEventBase ev, JsonElement call, Ctx ctx, string key)
        {
            string path = call.GetProperty("target").GetString();
            if (!ctx.paths.TryGetValue(path, out var go)) { ctx.Error(key, $"no call target at path '{path}'"); return; }
            Object target = go;
            if (call.TryGetProperty("component", out var cn))
            {
                var ct = FindType(cn.GetString());
                target = ct == null ? null : go.GetComponent(ct);
                if (target == null) { ctx.Error(key, $"'{path}' has no component '{cn.GetString()}'"); return; }
            }
            string method = call.GetProperty("method").GetString();
            bool hasArg = call.TryGetProperty("arg", out var argJson);
            bool dynamic = false;
            for (var t = ev.GetType(); t != null; t = t.BaseType) dynamic |= t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>);
            var candidates = new List<MethodInfo>();
            for (var t = target.GetType(); t != null; t = t.BaseType)
                candidates.AddRange(t.GetMethods(All).Where(m => m.Name == method && m.GetParameters().Length <= 1));
            var mi = candidates.FirstOrDefault(m => m.GetParameters().Length == (hasArg || dynamic ? 1 : 0)) ?? candidates.FirstOrDefault();
            if (mi == null) { ctx.Error(key, $"{target.GetType().Name} has no method '{method}' with at most one parameter"); return; }
            object arg = null;
            // Unity's persistent calls hold a fixed argument only of type int, float, string, bool
            // or an Object reference; here the argument may be any type Convert handles, such as a
            // Vector3.
            if (hasArg && mi.GetParameters().Length == 1 && !Convert(argJson, mi.GetParameters()[0].ParameterType, null, ctx, key + ".arg", out arg)) return;
            ev.AddPersistent(target, mi, hasArg, arg);
        }
    }
}
