// Stand-in for Unity's engine: Instantiate, copying serialized fields as Unity's serializer does and
// pointing references inside the copy at the copied objects.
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
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<object, object>(), 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var srcGo = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            var clone = CopyTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
            foreach (var pair in map.ToList())
                if (pair.Key is Transform t && t.GetType() == typeof(RectTransform)) CopyFields(t, pair.Value, map, 0);
                else if (pair.Key is Animator a) Engine.CopyAnimationEvents(a, (Animator)pair.Value);

            var tr = clone.transform;
            var srcTr = srcGo.transform;
            Vector3 pos = position ?? (worldPositionStays || parent == null ? srcTr.position : srcTr.localPosition);
            Quaternion rot = rotation ?? (worldPositionStays || parent == null ? srcTr.rotation : srcTr.localRotation);
            if (parent != null && parent.gameObject._prefab) { clone._prefab = true; tr._parent = parent; parent._children.Add(tr); }
            else
            {
                Engine.Register(clone);
                if (parent != null) tr.SetParent(parent, false);
            }
            if (position.HasValue || worldPositionStays || parent == null) { tr.position = pos; tr.rotation = rot; }
            else { tr.localPosition = pos; tr.localRotation = rot; }
            if (clone.IsLive && clone.activeInHierarchy) Engine.ActivationChanged(clone, true);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf };
            map[src] = go;
            var st = src.transform;
            Transform t = go.transform;
            if (st is RectTransform) t = Engine.MakeRect(go);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var comp in src._components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                map[comp] = copy;
            }
            foreach (var child in st._children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform._parent = t;
                t._children.Add(cg.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Serialized(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField))) && !x.IsDefined(typeof(NonSerializedAttribute)) && !x.IsInitOnly && Serializable(x.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Nested collections such as List<List<int>> pass this check through the recursion,
            // while Unity's serializer skips nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericTypeDefinition);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Serialized(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy, whereas Unity's serializer fills a null
                // field of a plain serializable class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e:
                    var ne = (UnityEventBase)Activator.CreateInstance(e.GetType());
                    foreach (var (target, method, arg) in e.persistent) ne.persistent.Add(((Object)CopyValue(target, map, depth), method, arg));
                    return ne;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map, depth));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 7) return v;
            // The copy takes the value's runtime type, so a derived object keeps its type, unlike
            // Unity's plain serialization, which stores such a field by its declared type.
            var copy = type.IsValueType ? v : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
