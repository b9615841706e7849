/*
 * Keeps a singleton registry of barrels keyed by board cell, which barrels fill on Start and query
 * for chain reactions.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrelManager : MonoBehaviour
{
    public static ExplosiveBarrelManager instance;

    public Dictionary<Vector2Int, ExplosiveBarrel> barrels;

    private void Awake()
    {
        instance = this;
        barrels = new Dictionary<Vector2Int, ExplosiveBarrel>();
    }

    public void ClearBarrels()
    {
        // Empties the registry only; the barrel objects themselves are left in the scene.
        barrels.Clear();
    }
}
