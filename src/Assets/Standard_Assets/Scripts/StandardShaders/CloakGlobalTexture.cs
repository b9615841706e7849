/*
 * On Awake, the assigned texture is set as the global shader property _CloakNoiseTexture.
 */
using UnityEngine;

public class CloakGlobalTexture : MonoBehaviour
{
	public Texture2D texture;

	void Awake()
	{
		Shader.SetGlobalTexture("_CloakNoiseTexture", texture);
	}
}
