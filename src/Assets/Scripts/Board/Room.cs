/*
 * Builds a rectangular block of Flat tiles from min to max, inclusive on both ends. Each tile
 * points back to this room through sourceRoom. Doors are stored one per cardinal direction.
 * Discovery is applied to every room in the room group through FogOfWar and FogOfWarMesh.
 * Obstacles turn interior Flat, non-prop tiles into Item props, either on a regular grid or at
 * random. Any obstacle that makes the group's HasIslands check true is turned back into a plain
 * Flat tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room
{
    public Vector2Int min;
    public Vector2Int max;
    public Vector2Int center;
    public List<Tile> tiles = new List<Tile>();
    /// <summary>
    /// Slots are indexed by the door's Direction value, so only North, South, East and West (0 to
    /// 3) have a slot.
    /// </summary>
    public Door[] doors = new Door[4];
    public List<Room> connectedRooms = new List<Room>();
    public RoomGroup roomGroup;
    public Direction direction;
    public int tileVariation;
    public int branchDepth;
    public GameObject boardObject;
    public bool discovered;
    public int roomIndex;

    public Room(Vector2Int newMin, Vector2Int newMax)
    {
        min = newMin;
        max = newMax;
        // Integer division rounds toward zero: min (0,0) and max (5,3) give center (2,1).
        center = new Vector2Int((min.x + max.x) / 2, (min.y + max.y) / 2);

        for (int x = min.x; x <= max.x; x++)
        {
            for (int y = min.y; y <= max.y; y++)
            {
                Tile tile = new Tile(new Vector2Int(x, y), TileType.Flat);
                tile.sourceRoom = this;
                tiles.Add(tile);
            }
        }
    }

    public Tile this[int x, int y]
    {
        get
        {
            // Linear search over every tile. Returns null when no tile has that position.
            return tiles.Find(t => t.position.x == x && t.position.y == y);
        }
    }

    public void AddNewDoor(Door door)
    {
        // Only the first door added for a direction is kept; later doors for the same side are
        // ignored.
        if (doors[(int)door.direction] == null)
        {
            doors[(int)door.direction] = door;
        }
    }

    public void SetDiscovered(bool discovered, bool instant)
    {
        // Applies to every room in the group, including this one, so roomGroup must be set before
        // the first call.
        foreach (Room room in roomGroup.rooms)
        {
            room.discovered = discovered;

            if (discovered)
            {
                FogOfWar.instance.RevealRoom(room);
                FogOfWarMesh.instance.RevealRoom(room.roomIndex, instant);
            }
            else
            {
                FogOfWar.instance.HideRoom(room);
                FogOfWarMesh.instance.HideRoom(room.roomIndex);
            }
        }
    }

    public void AddGriddedObstacles()
    {
        foreach (Tile tile in GetObstacleTiles())
        {
            // Keeps tiles at odd offsets from min on both axes. With min.x = 0, obstacles go on x
            // = 1, 3, 5 and so on, leaving a walkable lane between them.
            if ((tile.position.x - min.x) % 2 == 1 && (tile.position.y - min.y) % 2 == 1)
            {
                AddObstacle(tile);
            }
        }
    }

    public void AddRandomObstacles()
    {
        List<Tile> candidates = GetObstacleTiles();

        // Places a quarter of the candidates, rounded down. With 9 candidates, 2 obstacles are
        // placed; with fewer than 4 candidates, none are placed.
        for (int i = candidates.Count / 4; i > 0; i--)
        {
            Tile tile = candidates[Random.Range(0, candidates.Count)];
            // Removing the chosen tile stops the same tile from being picked twice.
            candidates.Remove(tile);
            AddObstacle(tile);
        }
    }

    // Obstacles stand only off the room's edge (doors sit just outside the edge, so none is next to a door),
    // and only in rooms with at least 3x3 tiles inside the edge (not in the small exit elevator room).
    List<Tile> GetObstacleTiles()
    {
        if (max.x - min.x < 4 || max.y - min.y < 4)
        {
            return new List<Tile>();
        }

        return tiles.FindAll(t => t.type == TileType.Flat && !t.isProp
            && t.position.x > min.x && t.position.x < max.x && t.position.y > min.y && t.position.y < max.y);
    }

    void AddObstacle(Tile tile)
    {
        tile.type = TileType.Item;
        tile.isProp = true;

        // The tile is marked first and the group is checked afterwards. If HasIslands is then
        // true, the change is undone and the tile stays Flat and walkable.
        if (roomGroup.HasIslands())
        {
            tile.type = TileType.Flat;
            tile.isProp = false;
        }
    }
}
