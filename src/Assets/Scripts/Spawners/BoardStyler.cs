/*
 * Works out, without creating any scene objects, which edge and floor pieces the board needs and
 * where they go, and records them as BoardObject entries. StyleBoard clears the list and runs
 * three passes in order: wall edges, pit edges and floors. BoardSpawner.SpawnBoard later reads
 * boardObjects to instantiate them. The edge passes sample each 2×2 block of tiles to choose
 * between outer corner, straight and inner corner pieces. The floor pass skips fixed 4×4 areas in
 * the first and last rooms.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class BoardObject
{
    public GameObject prefab;
    public Vector2Int position;
    public Direction direction;
    public Vector3 offset;
}
public class BoardStyler : MonoBehaviour
{
    public List<BoardObject> boardObjects;
    public Board board;

    public GameObject wallStraightPrefab;
    public GameObject wallCornerOutPrefab;
    public GameObject wallCornerInPrefab;
    public GameObject pitStraightPrefab;
    public GameObject pitCornerOutPrefab;
    public GameObject pitCornerInPrefab;
    public GameObject defaultFloorPrefab;
    /// <summary>
    /// Returns every piece recorded at one cell by scanning the whole list. A cell can hold several
    /// pieces, for example two corners, or an edge and a floor.
    /// </summary>
    public List<BoardObject> this[int x, int y]
    {
        get
        {
            Vector2Int inputPosition = new Vector2Int(x, y);
            return boardObjects.FindAll((BoardObject b) => Vector2Int.Equivalent(b.position, inputPosition));
        }
    }
    /// <summary>
    /// The list is rebuilt from scratch, so calling this again replaces the earlier result instead
    /// of adding to it. The second pass counts floors and doors as occupied as well, so it outlines
    /// the edges of pits rather than of rooms.
    /// </summary>
    public void StyleBoard()
    {
        boardObjects = new List<BoardObject>();

        AddEdges(TileType.Wall, wallStraightPrefab, wallCornerInPrefab, wallCornerOutPrefab);
        AddEdges(TileType.Flat | TileType.Wall | TileType.Door, pitStraightPrefab, pitCornerInPrefab, pitCornerOutPrefab);
        FillHoles(TileType.Flat | TileType.Item, defaultFloorPrefab);
    }

    /// <summary>
    /// Places pieces on the corner points between cells, using the same 2×2 rules as
    /// BoardSpawner.SpawnBoardOld. The offset (0.5, 0, 0.5) puts each piece on the shared corner of
    /// cells (x,y) to (x+1,y+1).
    /// </summary>
    public void AddEdges(TileType occupiedTypes,
        GameObject straightPrefab,
        GameObject cornerInPrefab, GameObject cornerOutPrefab)
    {
        // The loops run from 0 to maxPosition-1, and the neighbours at x+1 and y+1 can reach
        // maxPosition.
        for (int x = 0; x < board.maxPosition.x; x++)
        {
            for (int y = 0; y < board.maxPosition.y; y++)
            {
                Tile currentTile = board[x, y];
                Tile tile1 = board[x, y + 1];
                Tile tile2 = board[x + 1, y];
                Tile tile3 = board[x + 1, y + 1];
                // A tile counts as occupied when it is null or when every flag in its type is
                // included in occupiedTypes. For example, with occupiedTypes = Wall, a Flat tile
                // is not occupied, but a Wall tile or a missing cell is.
                bool tile0Occupied = currentTile == null || (currentTile.type & occupiedTypes) == currentTile.type;
                bool tile1Occupied = tile1 == null || (tile1.type & occupiedTypes) == tile1.type;
                bool tile2Occupied = tile2 == null || (tile2.type & occupiedTypes) == tile2.type;
                bool tile3Occupied = tile3 == null || (tile3.type & occupiedTypes) == tile3.type;

                int occupiedCount = 0;
                if (tile0Occupied) occupiedCount++;
                if (tile1Occupied) occupiedCount++;
                if (tile2Occupied) occupiedCount++;
                if (tile3Occupied) occupiedCount++;
                if (occupiedCount == 1)
                {
                    BoardObject objectToAdd = new BoardObject();
                    // The direction points the outer corner at the single occupied tile. Checks go
                    // in the order 0, 1, 3, 2, and exactly one of them can hold when the count is
                    // 1.
                    if (tile0Occupied) objectToAdd.direction = Direction.South;
                    else if (tile1Occupied) objectToAdd.direction = Direction.West;
                    else if (tile3Occupied) objectToAdd.direction = Direction.North;
                    else if (tile2Occupied) objectToAdd.direction = Direction.East;
                    objectToAdd.position = new Vector2Int(x, y);
                    objectToAdd.prefab = cornerOutPrefab;
                    objectToAdd.offset = new Vector3(0.5f, 0, 0.5f);
                    boardObjects.Add(objectToAdd);
                }
                else if (occupiedCount == 2)
                {
                    // Diagonal pairs touch only at the corner point, so two outer corners facing
                    // opposite ways are recorded at the same cell.
                    if (tile0Occupied == tile3Occupied)
                    {
                        BoardObject objectToAdd = new BoardObject();
                        BoardObject objectToAdd2 = new BoardObject();

                        if (tile0Occupied)
                        {

                            objectToAdd.direction = Direction.North;
                            objectToAdd2.direction = Direction.South;
                        }
                        else
                        {
                            objectToAdd.direction = Direction.East;
                            objectToAdd2.direction = Direction.West;
                        }

                        objectToAdd.position = new Vector2Int(x, y);
                        objectToAdd2.position = new Vector2Int(x, y);
                        objectToAdd.prefab = cornerOutPrefab;
                        objectToAdd2.prefab = cornerOutPrefab;
                        objectToAdd.offset = new Vector3(0.5f, 0, 0.5f);
                        objectToAdd2.offset = new Vector3(0.5f, 0, 0.5f);
                        boardObjects.Add(objectToAdd);
                        boardObjects.Add(objectToAdd2);
                    }
                    else
                    {
                        BoardObject objectToAdd = new BoardObject();

                        if (tile0Occupied && tile2Occupied) objectToAdd.direction = Direction.South;
                        else if (tile0Occupied && tile1Occupied) objectToAdd.direction = Direction.West;
                        else if (tile1Occupied && tile3Occupied) objectToAdd.direction = Direction.North;
                        else if (tile3Occupied && tile2Occupied) objectToAdd.direction = Direction.East;

                        objectToAdd.position = new Vector2Int(x, y);
                        objectToAdd.prefab = straightPrefab;
                        objectToAdd.offset = new Vector3(0.5f, 0, 0.5f);
                        boardObjects.Add(objectToAdd);
                    }
                }
                else if (occupiedCount == 3)
                {
                    BoardObject objectToAdd = new BoardObject();
                    // An inner corner is oriented by the one tile that is not occupied.
                    if (!tile0Occupied) objectToAdd.direction = Direction.North;
                    else if (!tile1Occupied) objectToAdd.direction = Direction.East;
                    else if (!tile3Occupied) objectToAdd.direction = Direction.South;
                    else if (!tile2Occupied) objectToAdd.direction = Direction.West;
                    objectToAdd.position = new Vector2Int(x, y);
                    objectToAdd.prefab = cornerInPrefab;
                    objectToAdd.offset = new Vector3(0.5f, 0, 0.5f);
                    boardObjects.Add(objectToAdd);
                }
            }
        }
    }

    /// <summary>
    /// Records a floor for each cell whose type lies within occupiedTypes. Cells in the reserved
    /// 4×4 areas of the first room and the last room are left out. Floors keep a zero offset and
    /// the default direction.
    /// </summary>
    void FillHoles(TileType occupiedTypes, GameObject floorPrefab)
    {
        Room startingRoom = board.rooms[0];
        List<Vector2Int> startingRoomPositions = new List<Vector2Int>();
        Room elevatorRoom = board.rooms[board.rooms.Count - 1];
        List<Vector2Int> elevatorRoomPositions = new List<Vector2Int>();
        // Reserves 16 cells from the first room's min corner, which covers the block where
        // BoardSpawner places the starting elevator.
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                startingRoomPositions.Add(new Vector2Int(startingRoom.min.x + x, startingRoom.min.y + y));

            }
        }

        // The last room's 4×4 block sits in the corner chosen by its direction. North anchors at
        // min.x and max.y and counts downward. East anchors at max.x and min.y and counts
        // leftward. South and West both anchor at min.
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                if (elevatorRoom.direction == Direction.North)
                {
                    elevatorRoomPositions.Add(new Vector2Int(elevatorRoom.min.x + x, elevatorRoom.max.y - y));
                }
                else if (elevatorRoom.direction == Direction.South)
                {
                    elevatorRoomPositions.Add(new Vector2Int(elevatorRoom.min.x + x,  elevatorRoom.min.y + y));
                }
                else if (elevatorRoom.direction == Direction.East)
                {
                    elevatorRoomPositions.Add(new Vector2Int(elevatorRoom.max.x - x,  elevatorRoom.min.y + y));
                }
                else if (elevatorRoom.direction == Direction.West)
                {
                    elevatorRoomPositions.Add(new Vector2Int(elevatorRoom.min.x + x,  elevatorRoom.min.y + y));
                }

            }
        }

        for (int x = 0; x < board.maxPosition.x; x++)
        {
            for (int y = 0; y < board.maxPosition.y; y++)
            {
                Tile currentTile = board[x, y];
                // The list lookups are linear, with at most 16 entries per list, for each cell.
                // Null tiles never get a floor.
                bool add = currentTile != null && (currentTile.type & occupiedTypes) == currentTile.type
                    && !startingRoomPositions.Contains(new Vector2Int(x, y)) && !elevatorRoomPositions.Contains(new Vector2Int(x, y));
                if (add)
                {
                    BoardObject objectToAdd = new BoardObject();
                    objectToAdd.position = new Vector2Int(x, y);
                    objectToAdd.prefab = floorPrefab;
                    boardObjects.Add(objectToAdd);
                }

            }
        }
    }
}
