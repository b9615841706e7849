/*
 * Builds a random level on the Board. It starts with a fixed starting room, grows further rooms
 * off existing ones until an area target is met, then adds one fixed-size ending room beside the
 * deepest room that can take it. AddRoom proposes a rectangle on a free side of a source room and
 * rejects it if it overlaps the padded bounds of another room. An accepted room is joined either
 * through a pair of door tiles or by merging it into the source room's group. After placement,
 * room tiles are written into the grid and linked, empty cells become walls, teleporter tiles are
 * recorded in the last room, obstacles are added, and fixed prop tiles are marked in the first and
 * last rooms.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardGenerator : MonoBehaviour
{
    public Board board;
    public PFPath path;
    int numPlayers;

    /// <summary>
    /// Inclusive on both corners, so a tile lying exactly on min or max counts as inside.
    /// </summary>
    bool TileInRectangle(Tile tile, Vector2Int min, Vector2Int max)
    {
        return tile.position.x >= min.x && tile.position.y >= min.y
            && tile.position.x <= max.x && tile.position.y <= max.y;
    }

    /// <summary>
    /// Returns true when the inclusive rectangle from min to max overlaps the bounds of any room in
    /// board.rooms other than _sourceRoom. Edges that only touch still count as overlap: a room
    /// spanning x 0..3 blocks a candidate whose min.x is 3. A room returned by AddRoom is checked
    /// only after the caller has added it to board.rooms.
    /// </summary>
    bool RectangleOccupied(Vector2Int min, Vector2Int max, Room _sourceRoom)
    {
        foreach (var room in board.rooms)
        {
            if (room != _sourceRoom
                && max.y >= room.min.y && min.y <= room.max.y
                && max.x >= room.min.x && min.x <= room.max.x
                )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Makes up to five tries to place one room beside sourceRoom, and returns that room or null if
    /// no try fits. Each try picks a side, a size and a sideways shift, computes the rectangle and
    /// door cells, checks for overlap, then wires either a door pair or a group merge. The new room
    /// is not added to board.rooms here; the caller must do that.
    /// </summary>
    Room AddRoom(Room sourceRoom, bool startingRoom = false, bool useDoor = true, bool endingRoom = false)
    {
        int iterationLimit = 5;

        for (int iteration = 0; iteration < iterationLimit; iteration++)
        {
            int randomDirection = -1;
            // A starting room always goes on side 0, north, and never gets a door, so it joins the
            // source room's group.
            if (startingRoom)
            {
                randomDirection = 0;
                useDoor = false;
            }
            else
            {
                // Scans the four sides from a random starting side, wrapping past 3, and takes the
                // first side whose door slot is empty. For example, a start of 2 tries sides in
                // the order 2, 3, 0, 1.
                int randomOffset = UnityEngine.Random.Range(0, 4);

                for (int attempt = 0; attempt < 4; attempt++)
                {
                    int increment = attempt + randomOffset;
                    increment = increment >= 4 ? increment - 4 : increment;
                    if (sourceRoom.doors[increment] == null)
                    {
                        randomDirection = increment;
                        break;
                    }
                }
            }

            if (randomDirection != -1)
            {
                Vector2Int s = new Vector2Int();

                // The ending room has a fixed extent: 3 by 4 when placed north or south, and 4 by
                // 3 when placed east or west.
                if (endingRoom)
                {
                    if (randomDirection == 0 || randomDirection == 1)
                        s = new Vector2Int(3, 4);
                    else
                        s = new Vector2Int(4, 3);
                }
                else
                {
                    float sizeScalar = 1f;

                    // For door rooms each extent comes from integer Range(4, 7), which excludes
                    // its top, so it falls between 4 and 6. A sizeScalar of 1 leaves these bounds
                    // unchanged.
                    if (useDoor)
                    {
                        s = new Vector2Int(UnityEngine.Random.Range(Mathf.RoundToInt(4 * sizeScalar), Mathf.RoundToInt(7 * sizeScalar)), UnityEngine.Random.Range(Mathf.RoundToInt(4 * sizeScalar), Mathf.RoundToInt(7 * sizeScalar)));
                    }
                    else
                    {
                        // Doorless rooms are smaller. North or south rooms are 3 to 5 wide and 2
                        // to 3 deep; east or west rooms are 2 to 3 wide and 3 to 4 tall.
                        if (randomDirection == 0 || randomDirection == 1)
                            s = new Vector2Int(UnityEngine.Random.Range(Mathf.RoundToInt(3 * sizeScalar), Mathf.RoundToInt(6 * sizeScalar)), UnityEngine.Random.Range(Mathf.RoundToInt(2 * sizeScalar), Mathf.RoundToInt(4 * sizeScalar)));
                        else
                            s = new Vector2Int(UnityEngine.Random.Range(Mathf.RoundToInt(2 * sizeScalar), Mathf.RoundToInt(4 * sizeScalar)), UnityEngine.Random.Range(Mathf.RoundToInt(3 * sizeScalar), Mathf.RoundToInt(5 * sizeScalar)));
                    }              
                }

                // Sideways shift from the source room's centre, from -s/2+1 up to s/2-2 because
                // the upper bound is excluded; for s.x = 6 that range is -2 to 1. Only the axis
                // that runs along the shared wall uses it.
                Vector2Int newRoomPosition = new Vector2Int(UnityEngine.Random.Range(-s.x / 2 + 1, s.x / 2 - 1), UnityEngine.Random.Range(-s.y / 2 + 1, s.y / 2 - 1));

                //New room min
                Vector2Int min = new Vector2Int();

                //New room max
                Vector2Int max = new Vector2Int();

                //Door tile position
                Vector2Int doorTilePosition = new Vector2Int();

                // A second door cell sits one step along the wall from the main door, making the
                // doorway two cells wide.
                Vector2Int linkedDoorTilePosition = new Vector2Int();

                //Set room and door position
                if (randomDirection == 0)
                {
                    //Room north

                    //Min coord
                    min.x = sourceRoom.center.x - (s.x / 2) + newRoomPosition.x;
                    // North: the new room starts two rows above the source, leaving the row at
                    // max.y + 1 for the door. For example, a source max.y of 105 puts the door on
                    // row 106 and the new room's min.y at 107.
                    max.x = min.x + s.x;
                    min.y = sourceRoom.max.y + 2;
                    max.y = min.y + s.y;

                    //Door coords
                    doorTilePosition.x = sourceRoom.center.x;
                    doorTilePosition.y = sourceRoom.max.y + 1;

                    //Linked door
                    linkedDoorTilePosition.x = doorTilePosition.x + 1;
                    linkedDoorTilePosition.y = doorTilePosition.y;
                }
                else if (randomDirection == 1)
                {
                    //Room south

                    //Min coord
                    min.x = sourceRoom.center.x - (s.x / 2) + newRoomPosition.x;
                    max.x = min.x + s.x;
                    // South mirrors north: the new room ends two rows below the source, and the
                    // door sits on the row at min.y - 1.
                    max.y = sourceRoom.min.y - 2;
                    min.y = max.y - s.y;

                    //Door coords
                    doorTilePosition.x = sourceRoom.center.x;
                    doorTilePosition.y = sourceRoom.min.y - 1;

                    //Linked door
                    linkedDoorTilePosition.x = doorTilePosition.x + 1;
                    linkedDoorTilePosition.y = doorTilePosition.y;
                }
                else if (randomDirection == 2)
                {
                    //Room east

                    //Min coord
                    min.x = sourceRoom.max.x + 2;
                    // East: the new room starts two columns past the source's max.x, with the door
                    // column between them and the door on the source's centre row.
                    max.x = min.x + s.x;
                    min.y = sourceRoom.center.y - (s.y / 2) + newRoomPosition.y;
                    max.y = min.y + s.y;

                    //Door coords
                    doorTilePosition.x = sourceRoom.max.x + 1;
                    doorTilePosition.y = sourceRoom.center.y;

                    //Linked door
                    linkedDoorTilePosition.x = doorTilePosition.x;
                    linkedDoorTilePosition.y = doorTilePosition.y + 1;
                }
                else if (randomDirection == 3)
                {
                    //Room west

                    //Min coord
                    max.x = sourceRoom.min.x - 2;
                    // West mirrors east, and as with east the linked door sits one cell above the
                    // main door instead of beside it.
                    min.x = max.x - s.x;
                    min.y = sourceRoom.center.y - (s.y / 2) + newRoomPosition.y;
                    max.y = min.y + s.y;

                    //Door coords
                    doorTilePosition.x = sourceRoom.min.x - 1;
                    doorTilePosition.y = sourceRoom.center.y;

                    //Linked door
                    linkedDoorTilePosition.x = doorTilePosition.x;
                    linkedDoorTilePosition.y = doorTilePosition.y + 1;
                }

                //Make sure space for new room is not occupied
                bool occupied = false;
                // With a door, the candidate is grown by one cell on every side before the overlap
                // test, so door-joined rooms keep at least a one-cell gap from other rooms.
                if (useDoor)
                {
                    occupied = RectangleOccupied(min - new Vector2Int(1, 1), max + new Vector2Int(1, 1), sourceRoom);
                }
                else
                {
                    // Without a door, the candidate slides one cell toward the source and closes
                    // the door row, so its edge sits right against the source room; north, for
                    // example, min.y becomes source max.y + 1. The source is excluded from the
                    // overlap test because the padded box now overlaps it.
                    if (randomDirection == 0)
                    {
                        min.y -= 1;
                        max.y -= 1;
                        occupied = RectangleOccupied(min - new Vector2Int(1, 1), max + new Vector2Int(1, 1), sourceRoom);
                    }
                    else if (randomDirection == 1)
                    {
                        max.y += 1;
                        min.y += 1;
                        occupied = RectangleOccupied(min - new Vector2Int(1, 1), max + new Vector2Int(1, 1), sourceRoom);
                    }
                    else if (randomDirection == 2)
                    {
                        min.x -= 1;
                        max.x -= 1;
                        occupied = RectangleOccupied(min - new Vector2Int(1, 1), max + new Vector2Int(1, 1), sourceRoom);
                    }
                    else if (randomDirection == 3)
                    {
                        max.x += 1;
                        min.x += 1;
                        occupied = RectangleOccupied(min - new Vector2Int(1, 1), max + new Vector2Int(1, 1), sourceRoom);
                    }

                }

                if (!occupied)
                {
                    //New room was not occupied
                    //New room generated

                    Room newRoom = new Room(min, max);

                    // Door path: a main door and a linked door are created on the source side,
                    // paired with each other, and added to the source room's doors and tiles and
                    // to board.doors. Because they are added to the source room's tiles, they are
                    // written into the grid with that room.
                    if (useDoor)
                    {
                        var door = new Door(doorTilePosition, TileType.Door, 0, (Direction)randomDirection);
                        door.sourceRoom = sourceRoom;
                        door.targetRoom = newRoom;
                        door.mainDoor = true;

                        sourceRoom.AddNewDoor(door);
                        sourceRoom.tiles.Add(door);

                        var linkedDoor = new Door(linkedDoorTilePosition, TileType.Door, 0, (Direction)randomDirection);
                        linkedDoor.sourceRoom = sourceRoom;
                        linkedDoor.targetRoom = newRoom;
                        linkedDoor.mainDoor = false;
                        sourceRoom.AddNewDoor(linkedDoor);
                        sourceRoom.tiles.Add(linkedDoor);
                        door.linkedDoor = linkedDoor;
                        linkedDoor.linkedDoor = door;

                        board.doors.Add(door);
                        board.doors.Add(linkedDoor);

                        // A door-joined room starts a group of its own rather than joining the
                        // source room's group.
                        RoomGroup newGroup = new RoomGroup();
                        newGroup.rooms.Add(newRoom);
                        newRoom.roomGroup = newGroup;
                        board.roomGroups.Add(newGroup);
                    }
                    else
                    {
                        //not using door
                        sourceRoom.connectedRooms.Add(newRoom);
                        // Doorless path: the new room shares the source room's group and is
                        // recorded as connected to it.
                        var group = sourceRoom.roomGroup;
                        newRoom.roomGroup = group;
                        group.rooms.Add(newRoom);
                    }

                    // Records the side the room was placed on; GenerateBoard uses this on the last
                    // room to place teleporter tiles and props.
                    newRoom.direction = (Direction)randomDirection;
                    newRoom.tileVariation = UnityEngine.Random.Range(0, 4);
                    return newRoom;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Expects the board's roomGroups and doors lists to exist already, as ResetBoard creates them;
    /// only rooms is replaced here. The level argument sets the minimum area to grow toward.
    /// </summary>
    public void GenerateBoard(int level = 0)
    {
        numPlayers = 0;
        for (int i = 0; i < GameSession.instance.players.Length; i++)
        {
            if (GameSession.instance.players[i] != null)
                numPlayers++;
        }

        this.board.rooms = new List<Room>();

        //starting room
        int offset = 100;

        // The start corner of 100 leaves space to grow south and west before coordinates would
        // reach zero, below which the grid holds no tiles. The starting room spans x 100..103 and
        // y 100..105.
        Room sourceRoom = new Room(new Vector2Int(offset, offset), new Vector2Int(offset + 3, offset + 5));
        this.board.rooms.Add(sourceRoom);
        RoomGroup startingRoomGroup = new RoomGroup();
        startingRoomGroup.rooms.Add(sourceRoom);
        sourceRoom.roomGroup = startingRoomGroup;
        board.roomGroups.Add(startingRoomGroup);

        //add rooms for branches off starting room
        int branchCount = 1;
        int endingRoomLimit = 0;

        // With one branch, the branch index is 0, so the first room is placed with startingRoom
        // set and joins the starting group north of the start. The random door flag passed here is
        // then overridden.
        for (int branch = 0; branch < branchCount; branch++)
        {
            bool addedRoom = false;
            int iteration = 0;

            while (!addedRoom && iteration < 15)
            {
                iteration++;
                var newRoom = AddRoom(this.board.rooms[this.board.rooms.Count - 1], branch == 0, UnityEngine.Random.value < 0.5f);
                if (newRoom != null)
                {
                    addedRoom = true;
                    newRoom.branchDepth = branch;
                    board.rooms.Add(newRoom);
                    // Area is counted from extents, so a room 4 wide and 6 tall adds 24.
                    board.currentArea += (newRoom.max.x - newRoom.min.x) * (newRoom.max.y - newRoom.min.y);
                    
                }
            }
        }

        int itr = 0;

        // The minimum total area comes from level through Map.map and is capped at 150.
        int targetAreaMin = Mathf.RoundToInt(Map.map(level, 0, 3, 30, 60));
        targetAreaMin = Mathf.Min(targetAreaMin, 150);

        bool requiredRoomUsed = false;

        // Keeps adding rooms while the area is below the target, for up to 1000 passes. On level 0
        // it also continues until at least one room has been added in this loop, whatever the
        // area.
        while ((level == 0 && requiredRoomUsed == false) || (board.currentArea < targetAreaMin && itr < 1000))
        {
            bool addedRoom = false;
            int iteration = 0;

            itr++;

            while (!addedRoom && iteration < 15)
            {
                iteration++;
                int rand = UnityEngine.Random.Range(0, this.board.rooms.Count);

                // endingRoomLimit is 0, so the starting room is never picked as a source here.
                if (rand != endingRoomLimit)
                {
                    var sRoom = this.board.rooms[rand];
                    // The first room added in this loop is forced to use a door, because useDoor
                    // is true while requiredRoomUsed is false. Later rooms get a door about half
                    // of the time.
                    var newRoom = AddRoom(sRoom, false, !requiredRoomUsed || UnityEngine.Random.value < 0.5f);
                    if (newRoom != null)
                    {
                        requiredRoomUsed = true;

                        addedRoom = true;
                        // Depth counts placement steps from the start, and the ending-room search
                        // below orders rooms by it.
                        newRoom.branchDepth = sRoom.branchDepth + 1;
                        board.rooms.Add(newRoom);
                        board.currentArea += (newRoom.max.x - newRoom.min.x) * (newRoom.max.y - newRoom.min.y);

                      
                    }
                }
            }
        }

        //add ending room
        List<Room> sortedRooms = new List<Room>();
        for (int i = 0; i < board.rooms.Count; i++)
        {
            sortedRooms.Add(board.rooms[i]);
            
        }
        
        // Orders rooms by branchDepth, deepest first, so the ending room is tried beside the
        // farthest rooms before the others.
        sortedRooms.Sort(delegate (Room x, Room y)
        {
            return y.branchDepth.CompareTo(x.branchDepth);
        });

        for (int s = 0; s < sortedRooms.Count; s++)
        {
            //ending room
            bool addedEndingRoom = false;
            // Each candidate source gets up to 15 AddRoom calls, with door and ending size, and
            // the outer loop stops after the first ending room is placed.
            int endingIteration = 0;
            Room endingSourceRoom = sortedRooms[s];

            while (!addedEndingRoom && endingIteration < 15)
            {
                endingIteration++;
                var endingRoom = AddRoom(endingSourceRoom, false, true, true);
                if (endingRoom != null)
                {
                    addedEndingRoom = true;
                    endingRoom.branchDepth = endingSourceRoom.branchDepth + 1;
                    board.rooms.Add(endingRoom);
                    board.currentArea += (endingRoom.max.x - endingRoom.min.x) * (endingRoom.max.y - endingRoom.min.y);
                }
            }

            if (addedEndingRoom)
                break;
        }

        // Writes every room's tiles into the grid at their positions, growing it as needed.
        for (int r = 0; r < board.rooms.Count; r++)
        {
            var room = board.rooms[r];

            for (int i = 0; i < room.tiles.Count; i++)
            {
                var tile = room.tiles[i];
                board[tile.position.x, tile.position.y] = tile;
            }
        }

        // Connections are made before the wall fill, so cells that are still empty here get no
        // links, and the walls added next receive none from this step.
        board.ConnectTiles();

        // Every remaining empty cell within the bound becomes a wall, so the indexer returns a
        // tile for every in-range position afterwards.
        for (int x = 0; x < board.maxPosition.x; x++)
        {
            for (int y = 0; y < board.maxPosition.y; y++)
            {
                if (board[x, y] == null)
                {
                    var newTile = new Tile(new Vector2Int(x, y), TileType.Wall);
                    board[x, y] = newTile;
                }
            }
        }

        // The last room in board.rooms is the ending room when one was placed; otherwise it is the
        // last room added in the growth loop.
        var lastRoom = board.rooms[board.rooms.Count - 1];

        board.teleporterTile = lastRoom[lastRoom.center.x, lastRoom.center.y];
        board.teleporterTile.type = TileType.Flat;

        board.teleporterTiles = new List<Tile>();

        // Collects a 4 by 4 block from the last room's min corner, shifted one cell up for a room
        // placed north and one cell right for a room placed east. For example, min (120,130) with
        // North covers x 120..123 and y 131..134.
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                if (lastRoom.direction == Direction.North)
                    board.teleporterTiles.Add(board[lastRoom.min.x + x, lastRoom.min.y + y + 1]);
                else if (lastRoom.direction == Direction.South)
                    board.teleporterTiles.Add(board[lastRoom.min.x + x, lastRoom.min.y + y]);
                else if (lastRoom.direction == Direction.East)
                    board.teleporterTiles.Add(board[lastRoom.min.x + x + 1, lastRoom.min.y + y]);
                else if (lastRoom.direction == Direction.West)
                    board.teleporterTiles.Add(board[lastRoom.min.x + x, lastRoom.min.y + y]);
            }
        }

        // Starting from index 1 leaves the starting room without obstacles; every other room gets
        // gridded or random obstacles with equal odds.
        for (int r = 1; r < board.rooms.Count; r++)
        {
            var room = board.rooms[r];

            if (UnityEngine.Random.value < 0.5f)
                room.AddGriddedObstacles();
            else
                room.AddRandomObstacles();
        }

        // The starting room's top row is min.y + 5 (y 105), and both corners of that row become
        // walls.
        board[sourceRoom.min.x, sourceRoom.min.y + 5].type = TileType.Wall;
        board[sourceRoom.max.x, sourceRoom.min.y + 5].type = TileType.Wall;

        // The lowest four cells of both side columns, plus two cells of the bottom row, become
        // item props.
        for (int y = 0; y < 4; y++)
        {
            board[sourceRoom.min.x, sourceRoom.min.y + y].isProp = true;
            board[sourceRoom.min.x, sourceRoom.min.y + y].type = TileType.Item;
            
            board[sourceRoom.max.x, sourceRoom.min.y + y].isProp = true;
            board[sourceRoom.max.x, sourceRoom.min.y + y].type = TileType.Item;
        }

        board[sourceRoom.min.x + 1, sourceRoom.min.y].isProp = true;
        board[sourceRoom.min.x + 2, sourceRoom.min.y].isProp = true;
        board[sourceRoom.min.x + 1, sourceRoom.min.y].type = TileType.Item;
        board[sourceRoom.min.x + 2, sourceRoom.min.y].type = TileType.Item;

        // The last room gets a similar prop layout oriented by its placement side: two lines of
        // four cells along its sides and a pair of cells at one end.
        if (lastRoom.direction == Direction.North)
        {
            for (int x = 0; x < 4; x++)
            {
                board[lastRoom.min.x, lastRoom.min.y + x + 1].isProp = true;
                board[lastRoom.min.x, lastRoom.min.y + x + 1].type = TileType.Item;

                board[lastRoom.max.x, lastRoom.min.y + x + 1].isProp = true;
                board[lastRoom.max.x, lastRoom.min.y + x + 1].type = TileType.Item;
            }

            board[lastRoom.min.x + 1, lastRoom.max.y].isProp = true;
            board[lastRoom.min.x + 2, lastRoom.max.y].isProp = true;
            board[lastRoom.min.x + 1, lastRoom.max.y].type = TileType.Item;
            board[lastRoom.min.x + 2, lastRoom.max.y].type = TileType.Item;
        }
        else if (lastRoom.direction == Direction.South)
        {
            for (int x = 0; x < 4; x++)
            {
                board[lastRoom.min.x, lastRoom.min.y + x].isProp = true;
                board[lastRoom.min.x, lastRoom.min.y + x].type = TileType.Item;

                board[lastRoom.max.x, lastRoom.min.y + x].isProp = true;
                board[lastRoom.max.x, lastRoom.min.y + x].type = TileType.Item;
            }
            board[lastRoom.min.x + 1, lastRoom.min.y].isProp = true;
            board[lastRoom.min.x + 2, lastRoom.min.y].isProp = true;
            board[lastRoom.min.x + 1, lastRoom.min.y].type = TileType.Item;
            board[lastRoom.min.x + 2, lastRoom.min.y].type = TileType.Item;
        }
        else if (lastRoom.direction == Direction.East)
        {
            for (int x = 0; x < 4; x++)
            {
                board[lastRoom.min.x + x + 1, lastRoom.max.y].isProp = true;
                board[lastRoom.min.x + x + 1, lastRoom.max.y].type = TileType.Item;

                board[lastRoom.min.x + x + 1, lastRoom.min.y].isProp = true;
                board[lastRoom.min.x + x + 1, lastRoom.min.y].type = TileType.Item;
            }
            board[lastRoom.max.x, lastRoom.min.y + 1].isProp = true;
            board[lastRoom.max.x, lastRoom.min.y + 2].isProp = true;
            board[lastRoom.max.x, lastRoom.min.y + 1].type = TileType.Item;
            board[lastRoom.max.x, lastRoom.min.y + 2].type = TileType.Item;
        }
        else if (lastRoom.direction == Direction.West)
        {
            for (int x = 0; x < 4; x++)
            {
                board[lastRoom.min.x + x, lastRoom.max.y].isProp = true;
                board[lastRoom.min.x + x, lastRoom.max.y].type = TileType.Item;

                board[lastRoom.min.x + x, lastRoom.min.y].isProp = true;
                board[lastRoom.min.x + x, lastRoom.min.y].type = TileType.Item;
            }
            board[lastRoom.min.x, lastRoom.min.y + 1].isProp = true;
            board[lastRoom.min.x, lastRoom.min.y + 2].isProp = true;
            board[lastRoom.min.x, lastRoom.min.y + 1].type = TileType.Item;
            board[lastRoom.min.x, lastRoom.min.y + 2].type = TileType.Item;
        }

        // Marks the board complete only after every build step above has run.
        board.generated = true;
    }
}


/// <summary>
/// Serializable so Unity can save and show it in the inspector; prefabSets starts out as an empty
/// list rather than null.
/// </summary>
[System.Serializable]
public class PrefabTile
{
    public string id;
    public List<PrefabSet> prefabSets;

    public PrefabTile()
    {
        prefabSets = new List<PrefabSet>();
    }
}
