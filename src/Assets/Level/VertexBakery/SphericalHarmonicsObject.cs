/*
 * Builds order-2 spherical harmonics at one sample point from every light in a baking group and
 * hands the result to a set of renderers. Each light becomes one directional light in the
 * harmonics. The 27 coefficients are copied into three float arrays and pushed through one shared
 * property block. Awake must run before UpdateSphericalHarmonics, because that is where the
 * property block is created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class SphericalHarmonicsObject : MonoBehaviour {
    public Transform samplePoint;
    public List<Renderer> renderers;
    SphericalHarmonicsL2 sh;

    public MaterialPropertyBlock materialPropertyBlock;

    float[] arrayR = new float[9];
    float[] arrayG = new float[9];
    float[] arrayB = new float[9];

    private void Awake() {
        materialPropertyBlock = new MaterialPropertyBlock();
    }

    public void UpdateSphericalHarmonics(VertexBakingGroup bakingGroup) {
        // The harmonics are cleared on each call, so the result reflects only the lights present
        // now.
        sh.Clear();

        for (int i = 0; i < bakingGroup.vertexLights.Count; i++) {
            VertexLight vl = bakingGroup.vertexLights[i];

            Vector3 lightOffset = vl.GetLightOffsetFromPoint(samplePoint.position);
            float pointDistance = lightOffset.magnitude;
            Vector3 pointDirection = lightOffset / pointDistance;

            // With the base VertexLight code, passing the light direction as the normal makes the
            // dot product 1. The light therefore contributes its full distance falloff, and
            // nothing past its range.
            Color tempPointColor = vl.GetColorAtPoint(samplePoint.position, pointDirection);
            sh.AddDirectionalLight(pointDirection, tempPointColor, 1f);
        }

        // Row 0 of the harmonics holds red, row 1 green and row 2 blue, with nine coefficients
        // each.
        for (int i = 0; i < 9; i++) {
            arrayR[i] = sh[0, i];
            arrayG[i] = sh[1, i];
            arrayB[i] = sh[2, i];
        }

        materialPropertyBlock.SetFloatArray("SHr", arrayR);
        materialPropertyBlock.SetFloatArray("SHg", arrayG);
        materialPropertyBlock.SetFloatArray("SHb", arrayB);

        // Every renderer receives the same block, so all of them are lit by this single sample
        // point.
        for (int i = 0; i < renderers.Count; i++) {
            renderers[i].SetPropertyBlock(materialPropertyBlock);
        }
    }
}
