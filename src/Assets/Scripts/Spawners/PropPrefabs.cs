/*
 * Data types for placing props: a placed prop instance with its cells, a wall slot pairing a tile
 * with a facing, and a serialisable prop template and group of templates.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PropObject
{
    public Vector2Int worldPosition;
    public List<Vector2Int> worldPositionsOccupied;
    public Direction direction;
    public PropPrefab propPrefab;
    public Room room;

    /// <summary>
    /// Counts the cells the prop occupies, and returns 0 when no occupied list has been set.
    /// </summary>
    public int area
    {
        get
        {
            if (worldPositionsOccupied == null)
            {
                return 0;
            }
            else
            {
                return worldPositionsOccupied.Count;
            }
        }
    }
}

[System.Serializable]
public class WallPropPosition
{
    public Tile tile;
    public Direction direction;

    /// <summary>
    /// Pairs a tile with the direction a prop placed against that wall should face.
    /// </summary>
    public WallPropPosition(Tile newTile, Direction newDirection)
    {
        tile = newTile;
        direction = newDirection;
    }
}

[System.Serializable]
public class PropPrefab
{
    public string name;
    /// <summary>
    /// The footprint as cell offsets relative to the prop's anchor. randomRotationRange and
    /// blockTiles are kept with it for placement code to read.
    /// </summary>
    public List<Vector2Int> localPositionsOccupied;
    public GameObject prefab;
    public float randomRotationRange;
    public bool blockTiles;
}

[System.Serializable]
public class PropPrefabGroup
{
    public List<PropPrefab> propPrefabs;
}
