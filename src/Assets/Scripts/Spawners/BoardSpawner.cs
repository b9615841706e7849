/*
 * Turns an already generated board into scene objects. SpawnBoard first creates one object per
 * room group and one per room, nesting each room under its group. It then places the styled pieces
 * that BoardStyler collected, the main doors and the two elevators at the first and last rooms.
 * Rooms and their objects must exist before any tile, door or elevator is placed, because each of
 * those is parented to a room object. BoardStyler.StyleBoard must run before SpawnBoard so that
 * its boardObjects list is filled. SpawnBoardOld is a standalone path that works out wall pieces
 * itself from neighbouring tiles and fills them from the prefabTiles catalogue.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BoardSpawner : MonoBehaviour
{
    public BoardStyler boardStyler;
    public Board board;
    public List<PrefabTile> prefabTiles;

    public GameObject roomPrefab;
    public GameObject roomGroupPrefab;
    public GameObject doorPrefab;
    public GameObject startingElevatorPrefab;
    public GameObject teleporterPrefab;
    public GameObject itemCachePrefab;

    public GameObject startingElevatorObject;
    public GameObject endingElevatorObject;

    /// <summary>
    /// Builds the scene hierarchy as board → group → room → pieces, so that a room's contents can
    /// be handled as one subtree under its object.
    /// </summary>
    public void SpawnBoard()
    {
        // Each group's object sits at the centre of the group's first room, with the board's 2D y
        // mapped onto world z. The room loop below parents to these objects, so this loop must run
        // first.
        for (int i = 0; i < board.roomGroups.Count; i++)
        {
            //Set up objects to own room groups
            RoomGroup currentGroup = board.roomGroups[i];
            GameObject newGroupObject = Instantiate(roomGroupPrefab, new Vector3(currentGroup.rooms[0].center.x, 0, currentGroup.rooms[0].center.y), Quaternion.identity);
            newGroupObject.transform.parent = board.transform;
            currentGroup.groupObject = newGroupObject;
        }
        // Stores the object on the Room and the Room on its RoomObject, which links the data and
        // the scene in both directions. The piece, door and elevator steps below rely on
        // boardObject being set here.
        for (int i = 0; i < board.rooms.Count; i++)
        {
            Room currentRoom = board.rooms[i];
            GameObject newRoom = Instantiate(roomPrefab, new Vector3(currentRoom.center.x, 0, currentRoom.center.y), Quaternion.identity);
            newRoom.transform.parent = currentRoom.roomGroup.groupObject.transform;
            currentRoom.boardObject = newRoom;
            newRoom.GetComponent<RoomObject>().room = currentRoom;
            newRoom.GetComponent<RoomObject>().AdjustLight();
        }

        // Null entries are skipped. Each piece is first placed under the board and then moved
        // under a room when one claims its position.
        for (int i = 0; i < boardStyler.boardObjects.Count; i++)
        {
            BoardObject currentObject = boardStyler.boardObjects[i];
            if (currentObject != null)
            {
                Quaternion newRotation = Quaternion.Euler(0, Tile.DirectionToRotation(currentObject.direction), 0);
                // The grid position maps to x/z at height 0, and the piece's own offset is added.
                // Wall and pit edges carry (0.5, 0, 0.5), so they sit on the corner between four
                // cells, while floors sit on the cell itself.
                Vector3 positionToPlace = new Vector3(currentObject.position.x, 0, currentObject.position.y) + currentObject.offset;
                GameObject newTile =
                    Instantiate(currentObject.prefab, positionToPlace, newRotation, board.transform);
                // A room claims a piece when the piece lies from one cell below min up to max
                // inclusive on both axes. This catches the edge pieces that AddEdges records at
                // x-1 or y-1 of a room's first cell. Example: for min (4,4) and max (9,9),
                // position (3,3) matches but (10,10) does not. Find returns the first room in list
                // order that matches.
                Room parentRoom = board.rooms.Find((Room r) =>
                {
                    return currentObject.position.x <= r.max.x && currentObject.position.x >= r.min.x - 1
                                                               && currentObject.position.y <= r.max.y && currentObject.position.y >= r.min.y - 1;
                });
                // When no room contains the position, the piece stays parented to the board.
                if (parentRoom != null)
                {
                    newTile.transform.parent = parentRoom.boardObject.transform;
                }
                
            }
            
        }

        // Only main doors get a prefab. The one object is shared with the linked door, so both
        // ends of a doorway point to the same DoorObject.
        for (int i = 0; i < board.doors.Count; i++)
        {
            Door currentDoor = board.doors[i];
            if (currentDoor.mainDoor)
            {

                Vector3 worldPosition = currentDoor.GetWorldPosition();
                // The door is moved half a cell along the wall it sits in: along x for north and
                // south doors, along z for east and west ones. A direction that matches neither
                // branch leaves the position unchanged.
                if (currentDoor.direction == Direction.North || currentDoor.direction == Direction.South)
                {
                    worldPosition.x += 0.5f;
                }
                else if (currentDoor.direction == Direction.East || currentDoor.direction == Direction.West)
                {
                    worldPosition.z += 0.5f;
                }
                GameObject newDoor =
                    Instantiate(doorPrefab, worldPosition, Quaternion.Euler(0, Tile.DirectionToRotation(currentDoor.direction), 0));
                newDoor.transform.parent= currentDoor.sourceRoom.boardObject.transform;
                currentDoor.doorObject = newDoor.GetComponent<DoorObject>();
                currentDoor.linkedDoor.doorObject = currentDoor.doorObject;
            }
            
        }
        // The last room in the list holds the exit teleporter, which is placed near the corner
        // chosen by the room's direction. If the direction matches none of the branches, the
        // position stays at the world origin.
        Room lastRoom = board.rooms[board.rooms.Count - 1];
        Vector3 positionToSpawn = new Vector3();
        if (lastRoom.direction == Direction.North)
        {
            positionToSpawn.x = lastRoom.min.x + 1.5f;
            positionToSpawn.z = lastRoom.min.y + 2.5f;
        }
        else if (lastRoom.direction == Direction.South || lastRoom.direction == Direction.West)
        {
            positionToSpawn.x = lastRoom.min.x + 1.5f;
            positionToSpawn.z = lastRoom.min.y + 1.5f;

        }
        else if (lastRoom.direction == Direction.East)
        {
            positionToSpawn.x = lastRoom.min.x + 2.5f;
            positionToSpawn.z = lastRoom.min.y + 1.5f;

        }


        // The exit faces the opposite way to the room's direction, which is why 180 degrees are
        // added. Its parent is the room's propParent rather than the room object itself.
        endingElevatorObject =
            Instantiate(teleporterPrefab, positionToSpawn, Quaternion.Euler(0, Tile.DirectionToRotation(lastRoom.direction) + 180, 0));
        endingElevatorObject.transform.parent = lastRoom.boardObject.GetComponent<RoomObject>().propParent.transform;
        endingElevatorObject.GetComponent<ElevatorRoom>().PlayOutro();
        // The entry elevator always goes 1.5 cells in from the first room's min corner. This lines
        // up with the 4×4 block at that corner that FillHoles leaves without floor pieces.
        Room startingRoom = board.rooms[0];
            startingElevatorObject =
            Instantiate(startingElevatorPrefab, new Vector3(startingRoom.min.x + 1.5f, 0, startingRoom.min.y + 1.5f), Quaternion.identity);
        startingElevatorObject.transform.parent= startingRoom.boardObject.GetComponent<RoomObject>().propParent.transform;
    }

    /// <summary>
    /// Handles each room on its own: it walks corner points from min-1 up to max and looks at the
    /// 2×2 block of tiles around each one. It then places a wall piece, if the block calls for one,
    /// plus a floor or door for the cell itself.
    /// </summary>
    public void SpawnBoardOld()
    {
        for (int i = 0; i < board.rooms.Count; i++)
        {
            Room currentRoom = board.rooms[i];
            GameObject newRoom = Instantiate(roomPrefab, new Vector3(currentRoom.center.x, 0, currentRoom.center.y), Quaternion.identity);
            newRoom.transform.parent = board.transform;
            currentRoom.boardObject = newRoom;
            // Because the bound is max+1 and exclusive, x runs from min.x-1 to max.x inclusive.
            // Together with the +1 neighbours this reaches one cell past max. Example: min.x 4 and
            // max.x 9 give x = 3..9.
            for (int x = currentRoom.min.x - 1; x < currentRoom.max.x + 1; x++)
            {
                for (int y = currentRoom.min.y - 1; y < currentRoom.max.y + 1; y++)
                {
                    // Tile 0 is (x,y), tile 1 is (x,y+1), tile 2 is (x+1,y) and tile 3 is
                    // (x+1,y+1). The count of walls or nulls among them picks the piece: 1 gives
                    // an outer corner, 2 gives a straight wall or two corners, 3 gives an inner
                    // corner, and 0 or 4 give no wall piece.
                    Tile currentTile = board[x, y];
                    Tile tile1 = board[x, y + 1];
                    Tile tile2 = board[x + 1, y];
                    Tile tile3 = board[x + 1, y + 1];
                    bool tile0Occupied = IsTileOccupied(currentTile);
                    bool tile1Occupied = IsTileOccupied(tile1);
                    bool tile2Occupied = IsTileOccupied(tile2);
                    bool tile3Occupied = IsTileOccupied(tile3);

                    int occupiedCount = 0;
                    if (tile0Occupied) occupiedCount++;
                    if (tile1Occupied) occupiedCount++;
                    if (tile2Occupied) occupiedCount++;
                    if (tile3Occupied) occupiedCount++;
                    if (occupiedCount == 1)
                    {
                        GameObject tileToPlace = GetPrefabByID("Wall_CornOut", currentTile, currentRoom);
                        Vector3 rotationToPlace = new Vector3();
                        // The rotation turns the corner towards whichever single tile is occupied.
                        // The checks run in the order 0, 1, 3, 2, and exactly one of them can be
                        // true here.
                        if (tile0Occupied) rotationToPlace.y = 180;
                        else if (tile1Occupied) rotationToPlace.y = 270;
                        else if (tile3Occupied) rotationToPlace.y = 0;
                        else if (tile2Occupied) rotationToPlace.y = 90;
                        GameObject newTile =
                            Instantiate(tileToPlace, new Vector3(x + 0.5f, currentTile.yPosition, y + 0.5f), Quaternion.Euler(rotationToPlace));
                        newTile.transform.parent = newRoom.transform;
                    }
                    else if (occupiedCount == 2)
                    {
                        // Two occupied tiles that face each other diagonally (0 and 3, or 1 and 2)
                        // meet only at a point. Two outer corners turned 180 degrees apart are
                        // placed at the same spot to cover it.
                        if (tile0Occupied == tile3Occupied)
                        {
                            GameObject tileToPlace = GetPrefabByID("Wall_CornOut", currentTile, currentRoom);
                            Vector3 rotationToPlace1 = new Vector3();
                            Vector3 rotationToPlace2 = new Vector3();
                            if (tile0Occupied)
                            {
                                rotationToPlace1.y = 0;
                                rotationToPlace2.y = 180;
                            }
                            else
                            {
                                rotationToPlace1.y = 90;
                                rotationToPlace2.y = 270;
                            }

                            GameObject newTile1 =
                                Instantiate(tileToPlace, new Vector3(x + 0.5f, currentTile.yPosition, y + 0.5f), Quaternion.Euler(rotationToPlace1));
                            GameObject newTile2 =
                                Instantiate(tileToPlace, new Vector3(x + 0.5f, currentTile.yPosition, y + 0.5f), Quaternion.Euler(rotationToPlace2));
                            newTile1.transform.parent = newRoom.transform;
                            newTile2.transform.parent = newRoom.transform;
                        }
                        else
                        {
                            // Two occupied tiles side by side form a straight wall run. The
                            // rotation depends on which pair is occupied.
                            GameObject tileToPlace = GetPrefabByID("Wall_Str", currentTile, currentRoom);
                            Vector3 rotationToPlace = new Vector3();
                            if (tile0Occupied && tile2Occupied) rotationToPlace.y = 180;
                            else if (tile0Occupied && tile1Occupied) rotationToPlace.y = 270;
                            else if (tile1Occupied && tile3Occupied) rotationToPlace.y = 0;
                            else if (tile3Occupied && tile2Occupied) rotationToPlace.y = 90;

                            GameObject newTile =
                                Instantiate(tileToPlace, new Vector3(x + 0.5f, currentTile.yPosition, y + 0.5f), Quaternion.Euler(rotationToPlace));
                            newTile.transform.parent = newRoom.transform;
                        }
                    }
                    else if (occupiedCount == 3)
                    {
                        // With three tiles occupied, the rotation is keyed to the single open
                        // tile.
                        GameObject tileToPlace = GetPrefabByID("Wall_CornIn", currentTile, currentRoom);
                        Vector3 rotationToPlace = new Vector3();
                        if (!tile0Occupied) rotationToPlace.y = 0;
                        else if (!tile1Occupied) rotationToPlace.y = 90;
                        else if (!tile3Occupied) rotationToPlace.y = 180;
                        else if (!tile2Occupied) rotationToPlace.y = 270;

                        GameObject newTile =
                            Instantiate(tileToPlace, new Vector3(x + 0.5f, currentTile.yPosition, y + 0.5f), Quaternion.Euler(rotationToPlace));
                        newTile.transform.parent = newRoom.transform;
                    }

                   

                    // Floors go at the cell's own position (x, y) without the half-cell shift that
                    // wall pieces get. A door cell gets both a floor and a door prefab.
                    if (currentTile.type == TileType.Flat || currentTile.type == TileType.Door)
                    {
                        Vector3 rotation = new Vector3(0, Tile.DirectionToRotation(currentTile.direction), 0);
                        GameObject tileToPlace = GetPrefabByID("Floor", currentTile, currentRoom);
                        GameObject newTile =
                           Instantiate(tileToPlace, new Vector3(x, currentTile.yPosition, y), Quaternion.Euler(rotation));
                        if (currentTile.type == TileType.Door)
                        {
                            GameObject doorToPlace = GetPrefabByID("Door", currentTile, currentRoom);
                            GameObject newDoor =
                                    Instantiate(doorToPlace, new Vector3(x, currentTile.yPosition, y), Quaternion.Euler(rotation));
                            // A tile of type Door is cast to Door so that its source room can be
                            // reached. Its floor and door are parented there only once that room's
                            // object exists. Otherwise both stay at the root, because the else
                            // branch below applies only to tiles that are not doors.
                            Door currentDoor = (Door)currentTile;
                            if (currentDoor.sourceRoom.boardObject != null)
                            {
                                newDoor.transform.parent = currentDoor.sourceRoom.boardObject.transform;
                                newTile.transform.parent = currentDoor.sourceRoom.boardObject.transform;
                            }

                            currentDoor.doorObject = newDoor.GetComponent<DoorObject>();
                        }
                        else
                        {
                            newTile.transform.parent = newRoom.transform;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Null tiles count as occupied, so missing cells are treated as solid when wall pieces are
    /// chosen.
    /// </summary>
    public bool IsTileOccupied(Tile tile)
    {
        if (tile == null) return true;
        if (tile.type == TileType.Wall) return true;
        return false;
    }

    /// <summary>
    /// This is a chained lookup: first the PrefabTile whose id matches, then its prefab set named
    /// by the tile's prefabSetName, then the entry at the room's tileVariation. The id and set must
    /// both exist, and tileVariation must be a valid index into that set's prefabs.
    /// </summary>
    public GameObject GetPrefabByID(string id, Tile tile, Room room)
    {
        GameObject prefabToReturn = prefabTiles.Find(t => t.id == id).prefabSets.Find(s => s.name == tile.prefabSetName)
            .prefabs[room.tileVariation];
        return prefabToReturn;
    }
}
