// Stand-in for the Unity engine: what a prefab or scene would hold. Serialized fields that nothing set get
// placeholders when a component is added; Instantiate clones a hierarchy and re-points inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Placeholders
    {
        static readonly Assembly Engine = typeof(Object).Assembly;
        [ThreadStatic] static List<Type> chain;

        // Fills the serialized fields of a component (owner given) or asset that hold nothing, as a prefab would.
        internal static void Fill(object target, GameObject owner)
        {
            chain ??= new List<Type>();
            if (chain.Count > 6 || chain.Count(t => t == target.GetType()) > 1) return;
            chain.Add(target.GetType());
            try
            {
                foreach (var f in JsonUtility.SerializedFields(target.GetType()))
                {
                    // An asset made at run time (CreateInstance) is no prefab: its plain-class fields keep the null the code left.
                    if (owner == null && chain.Count == 1 && f.FieldType.Assembly != Engine && !f.FieldType.IsArray && !f.FieldType.IsGenericType && !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    if (f.GetValue(target) == null || (f.GetValue(target) is Object o && !o)) { var v = Make(f.FieldType, f.Name, owner); if (v != null) f.SetValue(target, v); }
                    // A sized array of engine objects (new Image[4]) holds its slots in the prefab: empty ones get placeholders.
                    else if (f.GetValue(target) is Array a && a.Rank == 1 && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                        for (int i = 0; i < a.Length; i++)
                            if (!(a.GetValue(i) is Object e && e)) a.SetValue(Make(a.GetType().GetElementType(), f.Name + i, owner), i);
                }
            }
            finally { chain.RemoveAt(chain.Count - 1); }
        }

        static object Make(Type type, string name, GameObject owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type.IsValueType || typeof(Delegate).IsAssignableFrom(type)) return null;
            // Unity leaves an unassigned engine-object reference null when a component is added.
            // Here an empty GameObject or component field gets a new child object under the owner,
            // carrying a component of the field's type. Any other engine-object type with a
            // parameterless constructor gets a fresh instance named after the field.
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    if (owner == null || chain.Contains(type)) return null;
                    var go = new GameObject(name, type.Assembly != Engine);
                    go.transform.SetParent(owner.transform, false);
                    if (type == typeof(GameObject)) return go;
                    return go.AddComponent(type);
                }
                if (type.GetConstructor(Type.EmptyTypes) == null) return null;
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var value = Activator.CreateInstance(type, true);
            Fill(value, owner);
            return value;
        }
    }

    internal static class Cloner
    {
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Type[] CoreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, original.GetType().Assembly == Engine);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component src, Component dst)>();
            var root = CloneObject(srcRoot, map, pairs);
            root.name = srcRoot.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, false);
            var t = root.transform;
            if (position.HasValue) { t.SetParent(parent, true); t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent != null)
            {
                if (worldStays) { t.position = srcRoot.transform.position; t.rotation = srcRoot.transform.rotation; t.localScale = srcRoot.transform.lossyScale; }
                t.SetParent(parent, worldStays);
            }
            foreach (var go in map.Values.OfType<GameObject>()) go.assetSelf = false;
            Runtime.ActivationChanged(root, false);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                if (copy is Behaviour b) { b.enabled = ((Behaviour)c).enabled; Runtime.Added(b); }
            }
            foreach (var child in src.transform.children)
                CloneObject(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Game classes copy their serialized fields, as Unity does; the engine's own components copy all their state.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all)
        {
            foreach (var f in Fields(src.GetType(), all))
                f.SetValue(dst, Copy(f.GetValue(src), map));
            if (src is Transform st && dst is Transform dt)
            {
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr && dt is RectTransform dr)
                { dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; }
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !CoreTypes.Contains(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => all || t.Assembly == Engine
                        ? !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string) || Copyable(f.FieldType))
                        : JsonUtility.IsSerializedField(f)));
            return list;
        }

        static bool Copyable(Type t) => typeof(Object).IsAssignableFrom(t) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            // As Unity's serializer, a class without a parameterless constructor is made without running one.
            var copy = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in JsonUtility.SerializedFields(type)) f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }
    }
}
