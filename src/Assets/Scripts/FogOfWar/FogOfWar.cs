/*
 * Draws fog of war as a 200 × 200 texture with one pixel per board tile: fogColor hides a tile and
 * fully transparent clear reveals it. Single-tile, list and room-rectangle calls write pixels and
 * then re-upload the texture and assign it to fogRenderer's material.
 */
using System.Collections.Generic;
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
    public static FogOfWar instance;

    public Texture2D fogTexture;
    public Renderer fogRenderer;
    public Color fogColor;

    private void Awake()
    {
        instance = this;
        // Tile (x, y) is pixel (x, y), so board coordinates must lie within 0–199; point filtering
        // keeps the tile borders hard instead of blended.
        fogTexture = new Texture2D(200, 200, TextureFormat.ARGB32, false);
        fogTexture.filterMode = FilterMode.Point;
        ResetAllTiles();
    }

    public void ResetAllTiles()
    {
        Color[] pixels = new Color[fogTexture.width * fogTexture.height];

        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = fogColor;
        }

        fogTexture.SetPixels(pixels);
        ApplyTexture();
    }

    public void RevealTile(Tile tile)
    {
        // Alpha 0 makes the pixel fully transparent, uncovering the tile.
        Color color = new Color(0, 0, 0, 0);

        fogTexture.SetPixel(tile.position.x, tile.position.y, color);
        ApplyTexture();
    }

    public void HideTile(Tile tile)
    {
        fogTexture.SetPixel(tile.position.x, tile.position.y, fogColor);
        ApplyTexture();
    }

    public void RevealTiles(List<Tile> tiles)
    {
        // The list versions upload once after all pixels are written instead of once per tile.
        Color color = new Color(0, 0, 0, 0);

        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            fogTexture.SetPixel(tile.position.x, tile.position.y, color);
        }

        ApplyTexture();
    }

    public void HideTiles(List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            fogTexture.SetPixel(tile.position.x, tile.position.y, fogColor);
        }
        ApplyTexture();
    }

    public void RevealRoom(Room room)
    {
        // Room bounds are inclusive, so a room from (10, 4) to (14, 7) is a 5 × 4 block of 20
        // pixels starting at its min corner.
        Color[] pixels = new Color[(room.max.x - room.min.x + 1) * (room.max.y - room.min.y + 1)];
        Color color = new Color(0, 0, 0, 0);

        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        fogTexture.SetPixels(room.min.x, room.min.y, room.max.x - room.min.x + 1, room.max.y - room.min.y + 1, pixels);
        ApplyTexture();
    }

    public void HideRoom(Room room)
    {
        Color[] pixels = new Color[(room.max.x - room.min.x + 1) * (room.max.y - room.min.y + 1)];

        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = fogColor;
        }
        fogTexture.SetPixels(room.min.x, room.min.y, room.max.x - room.min.x + 1, room.max.y - room.min.y + 1, pixels);
        ApplyTexture();
    }

    private void ApplyTexture()
    {
        // Texture2D.Apply uploads the pixel changes to the GPU; without it the SetPixel calls are
        // not shown.
        fogTexture.Apply();
        fogRenderer.material.mainTexture = fogTexture;
    }
}
