// Stand-in for Unity's UnityEngine.Object: name, Instantiate (clones a whole hierarchy the way Unity's
// serializer does), Destroy (deferred to the end of the frame), DontDestroyOnLoad, and "fake null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = (object)x == null, yn = (object)y == null;
            if (xn || yn) return (xn || x.destroyed) && (yn || y.destroyed);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return (object)exists != null && !exists.destroyed; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, position, rotation, parent); }

        public static void Destroy(Object obj) { StandIn.Destroy(obj, 0); }

        public static void Destroy(Object obj, float t) { StandIn.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.persistent = true;
        }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                // For an object that is neither a GameObject nor a Component, this stub makes a
                // shallow copy. Reference fields, such as a Material's property table, stay shared
                // with the original. Unity instead gives the clone its own copy of the data.
                Object copy = (Object)original.MemberwiseClone();
                copy.objectName = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            StandIn.suspend++;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map)
                {
                    if (!(pair.Key is Component sc) || sc is Transform) continue;
                    CopyFields(sc, pair.Value, map, 0);
                    if (sc is Behaviour sb) ((Behaviour)pair.Value).isEnabled = sb.isEnabled;
                    ApplyDefaults(pair.Value, 0);
                }
                Transform t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                t.position = position ?? source.transform.position;
                t.rotation = rotation ?? source.transform.rotation;
                root.name = source.name + "(Clone)";
            }
            finally { StandIn.suspend--; }
            StandIn.Sync(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            go.active = src.active;
            go.layer = src.layer;
            map[src] = go;
            Transform s = src.transform, t = go.transform;
            map[s] = t;
            t.localPos = s.localPos;
            t.localRot = s.localRot;
            t.scale = s.scale;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in s.children)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        // Serialized state: for the game's scripts (and [Serializable] classes) the fields Unity serializes;
        // for the stand-in's own engine components every instance field (Unity serializes all their state).
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type d = type; d != null && d != typeof(object) && d != typeof(Object) && d != typeof(Component) && d != typeof(Behaviour) && d != typeof(MonoBehaviour); d = d.BaseType)
                foreach (var f in d.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsEngine(d) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType)))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || SerializableClass(t)) return true;
            Type e = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
            return e != null && !e.IsArray && !IsList(e) && Serializable(e);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool SerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            Type t = v.GetType();
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(CopyValue(e, map, depth));
                return r;
            }
            if (v is IDictionary) return Activator.CreateInstance(t, v);
            if (SerializableClass(t) && depth < 10)
            {
                object r = New(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }

        // Unity's loader never leaves a serialized string, list, array or [Serializable] class field null.
        internal static void ApplyDefaults(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (IsEngine(f.DeclaringType)) continue;
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (SerializableClass(t) && depth < 10) v = New(t);
                    else continue;
                    f.SetValue(target, v);
                }
                if (SerializableClass(t) && depth < 10) ApplyDefaults(v, depth + 1);
            }
        }
    }
}
