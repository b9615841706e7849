/*
 * Rebuilds the spherical harmonics of the linked object from the linked baking group every frame.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SHTest : MonoBehaviour {
    public SphericalHarmonicsObject shObject;
    public VertexBakingGroup bakingGroup;

    private void Update() {
        shObject.UpdateSphericalHarmonics(bakingGroup);
    }
}
