// Stand-in for Unity's UnityEngine.GameObject: components, activation (messages through StandIn), layer, CreatePrimitive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, persistent, pending;
        Transform t;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            StandIn.Created(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return t; } }
        /// <summary>
        /// This stub keeps any int, whereas Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (t.parent == null || t.parent.gameObject.activeInHierarchy); } }
        internal bool IsAsset { get { return asset || (t.parent != null && t.parent.gameObject.IsAsset); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            StandIn.Sync(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return t;
            if (componentType == typeof(RectTransform))
            {
                if (!(t is RectTransform)) Attach(new RectTransform());
                return t;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            StandIn.Added(c);
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            if (!(c is Transform nt)) { components.Add(c); return; }
            if (t == null) { components.Add(nt); t = nt; return; }
            // a RectTransform takes the place of the plain Transform
            nt.localPos = t.localPos; nt.localRot = t.localRot; nt.scale = t.scale;
            nt.parentT = t.parentT;
            if (nt.parentT != null) nt.parentT.children[nt.parentT.children.IndexOf(t)] = nt;
            foreach (var child in t.children) { child.parentT = nt; nt.children.Add(child); }
            components[0] = nt;
            t.destroyed = true;
            t = nt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T found) return found;
            return default(T);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // The primitive gets an empty Mesh and no collider in this stub, whereas Unity gives
            // it the built-in shape's mesh and a matching collider.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            return go;
        }
    }
}
