// Stand-in for Unity's coroutines: YieldInstruction, WaitForSeconds, Coroutine and the scheduler
// that StandIn.RunFrame drives after Update (null or 0 = next frame, WaitForSeconds = game time,
// a Coroutine or IEnumerator = until it ends).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines are stepped by scanning one shared list after Update. Unity holds a coroutine
    /// until a yielded AsyncOperation is done, but here any yielded value other than
    /// WaitForSeconds, Coroutine or IEnumerator resumes it in the next frame.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        readonly Coroutine parent;
        readonly List<Coroutine> waiters = new List<Coroutine>();
        Coroutine waitingOn;
        int resumeFrame;
        double resumeTime;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            this.owner = owner;
            this.routine = routine;
            this.parent = parent;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            var c = new Coroutine(owner, routine, parent);
            all.Add(c);
            c.Step();
            return c;
        }

        // which: the IEnumerator (matched by reference) or the Coroutine to stop; null = all of the owner's.
        internal static void Stop(MonoBehaviour owner, object which)
        {
            for (int i = 0; i < all.Count; i++)
            {
                var c = all[i];
                if (!c.done && c.owner == owner && (which == null || which == c || which == c.routine)) c.Kill();
            }
        }

        void Kill()
        {
            done = true;
            for (int i = 0; i < all.Count; i++) if (all[i].parent == this && !all[i].done) all[i].Kill();
        }

        internal static void RunPass()
        {
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                var c = all[i];
                if (c.done) continue;
                if (c.owner.destroyed) c.Kill();
                else if (c.waitingOn != null ? c.waitingOn.done : StandIn.frame >= c.resumeFrame && StandIn.Now >= c.resumeTime - 1e-6) c.Step();
            }
            all.RemoveAll(c => c.done);
        }

        void Step()
        {
            waitingOn = null;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); Kill(); return; }
            if (done) return;
            if (!more) { Finish(); return; }
            object y = routine.Current;
            resumeFrame = StandIn.frame + 1;
            resumeTime = 0;
            if (y is WaitForSeconds w) resumeTime = StandIn.Now + w.seconds;
            else if (y is Coroutine co) Wait(co);
            else if (y is IEnumerator e) Wait(Start(owner, e, this)); // as in Unity, a nested coroutine steps it, even if another already does
        }

        void Wait(Coroutine co)
        {
            if (co.done) return;
            waitingOn = co;
            co.waiters.Add(this);
        }

        void Finish()
        {
            done = true;
            foreach (var w in waiters) if (!w.done && w.waitingOn == this) w.Step();
        }
    }
}
