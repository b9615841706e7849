/*
 * Scrolls the renderer's main texture offset by speed units per second, every frame.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour
{
    public Renderer theRenderer;
    public Vector2 speed;

    private void Update()
    {
        theRenderer.material.mainTextureOffset += (speed * Time.deltaTime);
    }
}
