/*
 * Keeps the level as a grid of tiles stored column by column, where each column is a list indexed
 * by y, and answers neighbourhood queries over it. The grid grows on demand. Writing a tile widens
 * and pads every column to the largest x and y written so far, while reads outside that bound
 * return null instead of throwing. ResetBoard empties the grid and the room, group and door lists,
 * tiles are written in, and ConnectTiles then links each tile to its existing neighbours so
 * direction walks can follow those links. RoomGroup tests whether the flat tiles of its rooms form
 * one orthogonally connected region.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One x column of the grid: the index into tiles is the y coordinate, and cells with no tile hold
/// null.
/// </summary>
public class TileColumn
{
    public List<Tile> tiles;

    public TileColumn()
    {
        tiles = new List<Tile>();
    }
}

/// <summary>
/// A set of rooms that share floor without doors between them, so a group can span several touching
/// rooms.
/// </summary>
public class RoomGroup
{
    public GameObject groupObject;
    public List<Room> rooms;

    public RoomGroup()
    {
        rooms = new List<Room>();
    }

    /// <summary>
    /// Flood-fills from the first flat tile through up, down, left and right neighbours that are
    /// also flat, and returns true when some flat tile was not reached. For example, with flat
    /// tiles at (0,0), (1,0) and (3,0), the fill reaches two of them, 2 differs from 3, and the
    /// result is true. At least one flat tile is needed because the seed is taken from index 0.
    /// </summary>
    public bool HasIslands()
    {
        List<Vector2Int> flatTilePositions = new List<Vector2Int>();
        foreach (var room in rooms)
        {
            foreach (var tile in room.tiles)
            {
                if (tile.type == TileType.Flat)
                {
                    flatTilePositions.Add(tile.position);
                }

            }
        }

        List<Vector2Int> accessedPositions = new List<Vector2Int>();

        List<Vector2Int> openPositions = new List<Vector2Int>();
        openPositions.Add(flatTilePositions[0]);

        // Caps the fill at 1000 passes, each of which moves one position from the queue into
        // accessedPositions.
        int loopLimit = 0;

        while (openPositions.Count > 0 && loopLimit < 1000)
        {
            loopLimit++;

            // Positions are taken from the front of the queue, so the fill is breadth-first.
            var position = openPositions[0];
            openPositions.RemoveAt(0);
            accessedPositions.Add(position);
            List<Vector2Int> neighbors = new List<Vector2Int>();
            neighbors.Add(position + new Vector2Int(0, 1));
            neighbors.Add(position + new Vector2Int(0, -1));
            neighbors.Add(position + new Vector2Int(1, 0));
            neighbors.Add(position + new Vector2Int(-1, 0));

            for (int i = 0; i < neighbors.Count; i++)
            {
                Vector2Int newPosition = neighbors[i];

                // A neighbour is queued only if it is flat and has not already been queued or
                // visited. This keeps each position out of accessedPositions more than once, which
                // the count comparison below relies on.
                if (!openPositions.Contains(newPosition) 
                    && !accessedPositions.Contains(newPosition) 
                    && flatTilePositions.Contains(newPosition))
                {
                    openPositions.Add(newPosition);
                }
            }
        }

        // Reached positions are distinct and all flat, so a count equal to the flat list's count
        // means the fill covered every flat tile.
        if (accessedPositions.Count == flatTilePositions.Count)
        {
            return false; // no islands
        }
        else
        {
            return true;
        }
    }
}

public class Board : MonoBehaviour
{
    public List<Room> rooms;
    public List<RoomGroup> roomGroups;
    /// <summary>
    /// Grid storage indexed as allTiles[x].tiles[y]; UpdateMaxSize keeps all columns the same
    /// length.
    /// </summary>
    public List<TileColumn> allTiles;

    /// <summary>
    /// Exclusive upper bound of the grid: one more than the largest x and y written so far, so
    /// valid indices run from 0 to maxPosition minus 1.
    /// </summary>
    public Vector2Int maxPosition;
    /// <summary>
    /// Set false by ResetBoard and true by the generator once every build step has finished.
    /// </summary>
    public bool generated;

    public List<Door> doors;
    public List<ItemCache> itemCaches;
    public List<ProximityItem> proximityItems;

    /// <summary>
    /// Running total of room areas, each counted as (max.x - min.x) * (max.y - min.y), which the
    /// generator compares against its target area.
    /// </summary>
    public int currentArea;

    public Tile teleporterTile;
    public List<Tile> teleporterTiles;

    /// <summary>
    /// Scans the square of side 2*radius+1 centred on point. With useManhattan set, it keeps only
    /// tiles whose Manhattan distance is at most radius, which gives a diamond. Radius 1 yields up
    /// to 9 tiles as a square or 5 as a diamond. Cells outside the grid or empty are skipped
    /// because the indexer returns null for them.
    /// </summary>
    public List<Tile> GetTilesInRadius(Vector2Int point, int radius, bool useManhattan = false)
    {
        List<Tile> results = new List<Tile>();

        for (int i = point.x - radius; i <= point.x + radius; i++)
        {
            for (int j = point.y - radius; j <= point.y + radius; j++)
            {
                var tile = this[i, j];

                if (tile != null && (!useManhattan || Vector2Int.DistanceMan(point, tile.position) <= radius))
                {
                    results.Add(tile);
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Returns only the ring at the given radius: in Manhattan mode the tiles exactly radius steps
    /// away, otherwise the tiles on the border of the square. Radius 1 gives up to 8 border tiles
    /// or 4 in the diamond, and radius 0 gives just the tile at point.
    /// </summary>
    public List<Tile> GetTilesAtRadius(Vector2Int point, int radius, bool useManhattan = false)
    {
        List<Tile> results = new List<Tile>();

        for (int i = point.x - radius; i <= point.x + radius; i++)
        {
            for (int j = point.y - radius; j <= point.y + radius; j++)
            {
                var tile = this[i, j];

                if (tile != null)
                {
                if (
                    (useManhattan && Vector2Int.DistanceMan(point, tile.position) == radius)
                    || (!useManhattan &&
                    (i == point.x - radius || i == point.x + radius || j == point.y - radius || j == point.y + radius))
                    )
                {
                    if(tile != null)
                        results.Add(tile);
                }
                }
                
            }
        }

        return results;
    }

    /// <summary>
    /// Walks up to range steps from sourceTile by following its connection in the given direction,
    /// collecting each tile passed but not the source itself. It depends on ConnectTiles having
    /// filled the connections first.
    /// </summary>
    public List<Tile> GetTilesInDirection(Tile sourceTile, Direction direction, int range)
    {
        List<Tile> result = new List<Tile>();

        for (int i = 0; i < range; i++)
        {
            if (sourceTile != null)
            {
                var newTile = sourceTile.connections.Find(c => c.direction == direction).connectedTile;
                if (newTile != null)
                {
                    result.Add(newTile);
                    sourceTile = newTile;
                }

            }
        }

        return result;
    }

    /// <summary>
    /// Links every tile to each neighbour cell that holds a tile. All eight neighbours go into
    /// connections, and the four orthogonal ones also go into cardinalConnections. North is +y and
    /// East is +x. The lists are appended to and never cleared, so a second run on the same tiles
    /// adds each link again.
    /// </summary>
    public void ConnectTiles()
    {
        for (int i = 0; i < allTiles.Count; i++)
        {
            var col = allTiles[i];

            for (int j = 0; j < col.tiles.Count; j++)
            {
                var tile = col.tiles[j];
                if (tile != null)
                {
                    // Neighbours past the grid edge come back null from the indexer, so edge tiles
                    // simply get fewer links.
                    var tile_up = this[i, j + 1];
                    var tile_down = this[i, j - 1];
                    var tile_right = this[i + 1, j];
                    var tile_left = this[i - 1, j];
                    var tile_ur = this[i + 1, j + 1];
                    var tile_dr = this[i + 1, j - 1];
                    var tile_dl = this[i - 1, j - 1];
                    var tile_ul = this[i - 1, j + 1];

                    if (tile_up != null)
                    {
                        tile.connections.Add(new TileConnection(Direction.North, tile_up));
                        tile.cardinalConnections.Add(new TileConnection(Direction.North, tile_up));
                    }
                    if (tile_down != null)
                    {
                        tile.connections.Add(new TileConnection(Direction.South, tile_down));
                        tile.cardinalConnections.Add(new TileConnection(Direction.South, tile_down));
                    }
                    if (tile_right != null)
                    {
                        tile.connections.Add(new TileConnection(Direction.East, tile_right));
                        tile.cardinalConnections.Add(new TileConnection(Direction.East, tile_right));
                    }
                    if (tile_left != null)
                    {
                        tile.connections.Add(new TileConnection(Direction.West, tile_left));
                        tile.cardinalConnections.Add(new TileConnection(Direction.West, tile_left));
                    }
                    if (tile_ur != null)
                        tile.connections.Add(new TileConnection(Direction.NorthEast, tile_ur));
                    if (tile_dr != null)
                        tile.connections.Add(new TileConnection(Direction.SouthEast, tile_dr));
                    if (tile_dl != null)
                        tile.connections.Add(new TileConnection(Direction.SouthWest, tile_dl));
                    if (tile_ul != null)
                        tile.connections.Add(new TileConnection(Direction.NorthWest, tile_ul));
                }
            }
        }
    }

    /// <summary>
    /// Unity calls Awake when the component loads, so the board starts with an empty grid before
    /// any generation runs.
    /// </summary>
    void Awake()
    {
        ResetBoard();
    }

    /// <summary>
    /// Starts the grid as one column holding one null cell while maxPosition is (0,0), so every
    /// lookup returns null until a tile is written. itemCaches, proximityItems and the teleporter
    /// fields are left as they were.
    /// </summary>
    public void ResetBoard()
    {
        allTiles = new List<TileColumn>();
        allTiles.Add(new TileColumn());
        allTiles[0].tiles.Add(null);
        maxPosition = new Vector2Int(0, 0);

        rooms = new List<Room>();
        roomGroups = new List<RoomGroup>();
        doors = new List<Door>();
        currentArea = 0;

        generated = false;
    }

    public Tile this[int x, int y]
    {
        get
        {
            return GetTileAtPosition(new Vector2Int(x, y));
        }
        set
        {
            SetTileAtPosition(new Vector2Int(x, y), value);
        }
    }

    /// <summary>
    /// Positions outside the bound, including negative ones, return null; the neighbourhood queries
    /// rely on this at the grid edges.
    /// </summary>
    public Tile GetTileAtPosition(Vector2Int position)
    {
        if (PositionWithinMaxSize(position))
            return allTiles[position.x].tiles[position.y];
        else
            return null;
    }

    /// <summary>
    /// Grows the grid before writing so the write lands inside a column. For example, writing at
    /// (5,2) on a fresh board produces six columns of three cells each.
    /// </summary>
    public void SetTileAtPosition(Vector2Int position, Tile tile)
    {
        UpdateMaxSize(position);
        allTiles[position.x].tiles[position.y] = tile;
        
    }

    /// <summary>
    /// The bound is exclusive, so a position equal to maxPosition on either axis is outside the
    /// grid.
    /// </summary>
    public bool PositionWithinMaxSize(Vector2Int position)
    {
        if (position.x >= maxPosition.x || position.y >= maxPosition.y)
            return false;
        if (position.x < 0 || position.y < 0)
            return false;

        return true;
    }

    /// <summary>
    /// Raises the bound so the position fits, appends empty columns up to the new width, then pads
    /// every column with nulls up to the new height so all columns stay equal in length.
    /// </summary>
    public void UpdateMaxSize(Vector2Int position)
    {
        maxPosition.x = Mathf.Max(maxPosition.x, position.x + 1);
        maxPosition.y = Mathf.Max(maxPosition.y, position.y + 1);

        while (allTiles.Count < maxPosition.x)
        {
            allTiles.Add(new TileColumn());
        }
        for (int i = 0; i < maxPosition.x; i++)
        {
            var col = allTiles[i];
            while (col.tiles.Count < maxPosition.y)
            {
                col.tiles.Add(null);
            }
        }
    }

    /// <summary>
    /// A tile counts as discovered only through its room; a tile without a sourceRoom reports
    /// false.
    /// </summary>
    public bool TileIsDiscovered(Tile tile)
    {
        var r = tile.sourceRoom;
        if (r != null && r.discovered)
        {
            return true;
        }

        return false;
    }
}
