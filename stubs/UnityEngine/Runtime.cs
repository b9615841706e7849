// Stand-in for Unity's runtime services: Time (fixed 1/30 s frames), Input (keys pressed by the host),
// Random (seedable), Debug (writes to the console), QualitySettings, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 1f / StandIn.FramesPerSecond; } }
        public static float time { get { return (float)StandIn.Now; } }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return StandIn.keysDown.Contains(key); }
    }

    public static class Random
    {
        static global::System.Random generator = new global::System.Random();

        public static void InitState(int seed) { generator = new global::System.Random(seed); }

        public static float value { get { return generator.Next(0x1000001) / (float)0x1000000; } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static int Range(int minInclusive, int maxExclusive) { return minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The level is always 2 in this stub, while Unity reports the quality level the running
        /// player currently uses.
        /// </summary>
        static int level = 2;

        public static int GetQualityLevel() { return level; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only these names map to layers. Unity also resolves the layer names set up in the
        /// project, which here give -1.
        /// </summary>
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "PostMatch", 8 }
        };

        public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int layer) ? layer : -1; }
    }
}
