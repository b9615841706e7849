// Stand-in for Unity's Animator (keeps its bool parameters; no state machine runs: in its stead, stand-in
// machinery, loopClip loops while the bool parameter named by loopWhile is set, its events calling their
// function on the GameObject's components; a MonoBehaviour here, a Behaviour in Unity, so that the stand-in
// engine sends it Update), AnimationClip, AnimationEvent, AnimationCurve (Hermite evaluation over its keys,
// clamped outside them) and Gradient (linear blend of its colour and alpha keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : MonoBehaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        float clipTime;

        public string loopWhile;
        public AnimationClip loopClip;

        /// <summary>
        /// This stub stores a value under any name, whereas Unity logs a warning when the
        /// controller has no parameter of that name.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
        /// <summary>
        /// Float and integer values are dropped in this stub, whereas Unity stores them as
        /// controller parameters.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
        // without a state machine nothing consumes a trigger: it stays set
        public void SetTrigger(string name) { bools[name] = true; }

        void Update()
        {
            if (loopClip == null || !bools.TryGetValue(loopWhile, out bool on) || !on) { clipTime = 0; return; }
            float from = clipTime;
            clipTime += Time.deltaTime;
            foreach (var e in loopClip.events)
                if ((from <= e.time && e.time < clipTime) || e.time < clipTime - loopClip.length)
                    foreach (var c in gameObject.components.ToArray())
                        if (c is MonoBehaviour m) StandIn.Send(m, e.functionName);
            clipTime %= loopClip.length;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] curve;

        public AnimationCurve() { curve = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])curve.Clone(); }
            set
            {
                curve = (Keyframe[])value.Clone();
                Array.Sort(curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart) { outTangent = tangent }, new Keyframe(timeEnd, valueEnd) { inTangent = tangent });
        }

        public float Evaluate(float time)
        {
            if (curve.Length == 0) return 0;
            if (time <= curve[0].time) return curve[0].value;
            if (time >= curve[curve.Length - 1].time) return curve[curve.Length - 1].value;
            int i = 1;
            while (curve[i].time < time) i++;
            Keyframe k0 = curve[i - 1], k1 = curve[i];
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
                + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])colors.Clone(); }
            set { colors = (GradientColorKey[])value.Clone(); Array.Sort(colors, (a, b) => a.time.CompareTo(b.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])alphas.Clone(); }
            set { alphas = (GradientAlphaKey[])value.Clone(); Array.Sort(alphas, (a, b) => a.time.CompareTo(b.time)); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(Array.ConvertAll(colors, k => (k.time, k.color)), time);
            c.a = Blend(Array.ConvertAll(alphas, k => (k.time, new Color(0, 0, 0, k.alpha))), time).a;
            return c;
        }

        static Color Blend((float time, Color color)[] keys, float t)
        {
            if (t <= keys[0].time) return keys[0].color;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Color.Lerp(keys[i - 1].color, keys[i].color, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].color;
        }
    }
}
