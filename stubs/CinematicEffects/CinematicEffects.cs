// Stand-in for Unity's cinematic image effects (UnityStandardAssets.CinematicEffects): the game only
// switches them on and off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    /// <summary>
    /// Empty here: enabling these draws nothing, unlike Unity's effects.
    /// </summary>
    public class AmbientOcclusion : MonoBehaviour { }

    public class AntiAliasing : MonoBehaviour { }
}
