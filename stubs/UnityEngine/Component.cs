// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: the component side of the
// objects, coroutines and print. Messages (Awake, Start, Update...) are sent by StandIn.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Components read transform and GetComponent through an internal GameObject field, and the
    /// awoken, onEnabled and started flags are internal fields with no counterpart in Unity's
    /// public API.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                StandIn.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutine.Stop(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutine.Stop(this, routine); }

        public void StopAllCoroutines() { Coroutine.Stop(this, null); }

        public static void print(object message) { Debug.Log(message); }
    }
}
