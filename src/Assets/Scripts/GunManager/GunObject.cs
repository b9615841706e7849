/*
 * Tints a gun mesh using GunManager's per-index color arrays, writing both colors through one
 * MaterialPropertyBlock that is created and read from the renderer once, then reused.
 */
using UnityEngine;

public class GunObject : MonoBehaviour
{
	public MeshRenderer meshRenderer;

	MaterialPropertyBlock block;

	public void SetGunColor(int colorIndex) {

        if (GunManager.instance == null) {
            return;
        }

		if (colorIndex < 0 || colorIndex >= GunManager.instance.emissionColor.Length) {
			return;
		}

		if (block == null) {
			block = new MaterialPropertyBlock();
			meshRenderer.GetPropertyBlock(block);
		}

		// Assign color.
		block.SetColor("_AlbedoColor", GunManager.instance.AlbedoColor[colorIndex]);
		block.SetColor("_EmissionColor", GunManager.instance.emissionColor[colorIndex]);

		meshRenderer.SetPropertyBlock(block);
	}
}
