// Stand-in machinery (not Unity API): plays Unity's engine loop for the host and the tests. It holds the
// live objects, sends the messages (by reflection, like Unity), runs frames, destroys at the end of the
// frame and loads scenes from registered C# builders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        internal const int FramesPerSecond = 30;
        internal static int frame;
        internal static double Now { get { return frame / (double)FramesPerSecond; } }
        internal static int suspend;
        internal static string sceneToLoad;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        static List<GameObject> building;
        static List<Component> buildingComponents;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void MarkPrefab(GameObject go) { go.asset = true; }

        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        public static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed && !o.IsAsset).ToList(); }

        public static void RunFrame()
        {
            frame++;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();
            // Only Start and Update are sent each frame. Unity also sends FixedUpdate, LateUpdate
            // and its other loop messages, which this stub never calls.
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.onEnabled && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
            }
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                var b = behaviours[i];
                if (b.onEnabled && b.started && !b.destroyed) Send(b, "Update");
            }
            Coroutine.RunPass();
            for (int i = 0; i < timedDestroys.Count; i++)
                if (timedDestroys[i].Value <= Now + 1e-6) { toDestroy.Add(timedDestroys[i].Key); timedDestroys.RemoveAt(i--); }
            while (toDestroy.Count > 0)
            {
                var o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (sceneToLoad != null) LoadScene();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            keysDown.Clear();
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            Coroutine.all.Clear();
            toDestroy.Clear();
            timedDestroys.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            sceneToLoad = null;
            frame = 0;
        }

        static void LoadScene()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.persistent && !go.asset) DestroyNow(go);
            building = new List<GameObject>();
            buildingComponents = new List<Component>();
            var created = building;
            var added = buildingComponents;
            try { build(); }
            finally { building = null; buildingComponents = null; }
            foreach (var go in created) go.pending = false;
            foreach (var c in added)
                if (c is MonoBehaviour m && !m.destroyed && !m.go.IsAsset && m.go.activeInHierarchy) Wake(m);
        }

        internal static void Created(GameObject go)
        {
            objects.Add(go);
            if (building == null) return;
            go.pending = true;
            building.Add(go);
        }

        internal static void Added(Component c)
        {
            Object.ApplyDefaults(c, 0);
            if (!(c is MonoBehaviour m)) return;
            behaviours.Add(m);
            if (buildingComponents != null) buildingComponents.Add(m);
            else if (suspend == 0 && !m.go.pending && !m.go.IsAsset && m.go.activeInHierarchy) Wake(m);
        }

        // Brings the components of go and its children in line with whether they are active in the hierarchy.
        internal static void Sync(GameObject go)
        {
            if (suspend > 0 || go.destroyed) return;
            bool on = go.activeInHierarchy && !go.pending && !go.IsAsset;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour m)) continue;
                if (on) Wake(m);
                else Sleep(m);
            }
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
            if (m.isEnabled && !m.onEnabled && m.go.activeInHierarchy) { m.onEnabled = true; Send(m, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour m)
        {
            if (m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
            Coroutine.Stop(m, null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour m) || !m.awoken) return;
            if (!b.isEnabled && m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
            else if (b.isEnabled && m.go.activeInHierarchy) Wake(m);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) timedDestroys.Add(new KeyValuePair<Object, double>(obj, Now + t));
            else toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m) Sleep(m);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy");
                foreach (var g in tree)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                }
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            }
            else if (obj is Component comp)
            {
                // A Transform is silently kept here, while Unity refuses to destroy a Transform
                // and logs an error.
                if (comp is Transform) return;
                if (comp is MonoBehaviour m)
                {
                    Sleep(m);
                    if (m.awoken) Send(m, "OnDestroy");
                }
                comp.destroyed = true;
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, tree);
        }

        // Unity calls a message method by name, public or not, with no parameters; an IEnumerator one runs as a coroutine.
        internal static void Send(MonoBehaviour m, string message)
        {
            var key = (m.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (Type t = m.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null) is System.Collections.IEnumerator routine) m.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
