// Stand-in for Unity's UnityEngine.Rendering.SphericalHarmonicsL2: 3 x 9 real coefficients, with Unity's
// projection of a directional light (Sloan's "Stupid SH Tricks" with the 16*pi/17 normalization).
using System.Runtime.CompilerServices;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// The 27 coefficients sit in an inline array field instead of Unity's 27 named private fields,
    /// so reflection sees different fields than in Unity.
    /// </summary>
    public struct SphericalHarmonicsL2
    {
        [InlineArray(27)]
        struct Coefficients { float first; }

        Coefficients c;

        public float this[int rgb, int coefficient] { get { return c[rgb * 9 + coefficient]; } set { c[rgb * 9 + coefficient] = value; } }

        public void Clear() { this = default(SphericalHarmonicsL2); }

        public void AddDirectionalLight(Vector3 direction, Color color, float intensity)
        {
            const float k0 = 0.282094792f, k1 = 0.488602512f, k2 = 1.09254843f, k3 = 0.946174696f, k4 = 0.546274215f, norm = 2.95679308f;
            float x = direction.x, y = direction.y, z = direction.z;
            float[] sh = { k0, -y * k1, z * k1, -x * k1, x * y * k2, -y * z * k2, (z * z - 1f / 3f) * k3, -x * z * k2, (x * x - y * y) * k4 };
            Color scaled = color * (2f * intensity * norm);
            for (int i = 0; i < 9; i++)
            {
                this[0, i] += sh[i] * scaled.r;
                this[1, i] += sh[i] * scaled.g;
                this[2, i] += sh[i] * scaled.b;
            }
        }
    }
}
