/*
 * Stores gun prefabs and albedo and emission colors, reachable through one static instance.
 */
using UnityEngine;

public class GunManager : MonoBehaviour
{
    public static GunManager instance;

    public GunObject[] gunPrefabs;
    public Color[] AlbedoColor;
    [ColorUsage(true, true, 0f, 8f,0.125f,3f)]
    public Color[] emissionColor;

    private void Awake()
    {
        // Each Awake overwrites this, so the last to wake wins.
        instance = this;
    }
}
