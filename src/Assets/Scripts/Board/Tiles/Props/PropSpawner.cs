/*
 * Decorates generated rooms with floor and wall props. GenerateProps picks one floor set and one
 * wall set for the run, then for each room group plans floor props as PropObject records and marks
 * their tiles on the board. If the group's HasIslands check reports true, the plans are undone and
 * tile types restored. Surviving plans are instantiated, then wall props are placed along room
 * edges, avoiding cells in propObjects. Plain and infection variants share each pass, with
 * infection amounts and chances rising with GameSession level from 3 on, and a level-based roll
 * can also switch on infection on any spawned Prop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PropSpawner : MonoBehaviour
{
    public List<PropPrefabGroup> floorPropPrefabGroups;
    public List<PropPrefabGroup> wallPropPrefabGroups;

    /// <summary>
    /// Filled from the randomly chosen groups at the start of GenerateProps; every room in the run
    /// draws from these same two lists.
    /// </summary>
    private List<PropPrefab> wallPropPrefabs;
    private List<PropPrefab> floorPropPrefabs;

    public List<PropPrefab> groundInfectionPrefabs;
    public List<PropPrefab> wallInfectionPrefabs;
    public List<PropPrefab> cornerInInfectionPrefabs;
    public List<PropPrefab> cornerOutInfectionPrefabs;

    /// <summary>
    /// Planned floor props for the room group being processed; cleared per group and read by
    /// IsWallPropPositionValid, so wall props must be placed before it is cleared.
    /// </summary>
    public List<PropObject> propObjects;

    public Board board;

    public IEnumerator GenerateProps()
    {
        // Random.Range with int arguments excludes the upper bound, so each index is a valid list
        // position.
        int floorPropPrefabGroup = Random.Range(0, floorPropPrefabGroups.Count);
        int wallPropPrefabGroup = Random.Range(0, wallPropPrefabGroups.Count);

        floorPropPrefabs = floorPropPrefabGroups[floorPropPrefabGroup].propPrefabs;
        wallPropPrefabs = wallPropPrefabGroups[wallPropPrefabGroup].propPrefabs;

        propObjects = new List<PropObject>();

        // Runs over every room group except the last one in board.roomGroups.
        for (int i = 0; i < board.roomGroups.Count - 1; i++)
        {
            RoomGroup tempRoomGroup = board.roomGroups[i];

            propObjects.Clear();

            bool hasIslands = true;

            // Plain props are planned before infection props, so infection props only fit into
            // tiles still flat and free; the first room of the first group gets none.
            GenerateFloorPropsInRoomGroup(tempRoomGroup, false, i == 0);
            GenerateFloorPropsInRoomGroup(tempRoomGroup, true, i == 0);

            // Floor planning already changed tile types, so if the group's HasIslands check
            // reports true, all of its plans are rolled back before anything is instantiated.
            hasIslands = tempRoomGroup.HasIslands();
            if (hasIslands)
            {
                RemovePropsFromRoomGroup(tempRoomGroup);
            }

            // Only plans that survived the rollback are turned into scene objects here.
            SpawnProps(propObjects);
            yield return null;

            // Each wall pass runs as a nested coroutine and is waited on, so plain wall props are
            // all placed before the infection pass tests its cells.
            IEnumerator wallPropsRoutine = GenerateWallPropsInRoomGroup(tempRoomGroup);
            yield return StartCoroutine(wallPropsRoutine);
            wallPropsRoutine = GenerateWallPropsInRoomGroup(tempRoomGroup, true);
            yield return StartCoroutine(wallPropsRoutine);

            propObjects.Clear();
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// A cell qualifies when no floor prop planned for this group covers it and the cell one step
    /// outward in the facing direction is off the board or a wall, e.g. South at (4, 2) checks (4,
    /// 1).
    /// </summary>
    public bool IsWallPropPositionValid(Room room, Vector2Int position, Direction direction)
    {
        foreach (PropObject obj in propObjects)
        {
            for (int i = 0; i < obj.worldPositionsOccupied.Count; i++)
            {
                if (Vector2Int.Equivalent(obj.worldPositionsOccupied[i], position))
                {
                    return false;
                }
            }
        }

        if (direction == Direction.North)
        {
            if (board[position.x, position.y + 1] == null || board[position.x, position.y + 1].type == TileType.Wall)
            {
                return true;
            }
        }
        else if (direction == Direction.South)
        {
            if (board[position.x, position.y - 1] == null || board[position.x, position.y - 1].type == TileType.Wall)
            {
                return true;
            }
        }
        else if (direction == Direction.East)
        {
            if (board[position.x + 1, position.y] == null || board[position.x + 1, position.y].type == TileType.Wall)
            {
                return true;
            }
        }
        else if (direction == Direction.West)
        {
            if (board[position.x - 1, position.y] == null || board[position.x - 1, position.y].type == TileType.Wall)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks the edge cells of every room in the group and rolls randomChance per cell and side:
    /// top and bottom rows face South and North across the full width, left and right columns face
    /// West and East.
    /// </summary>
    public IEnumerator GenerateWallPropsInRoomGroup(RoomGroup roomGroup, bool infection = false)
    {
        List<int> propIndices = new List<int>();
        Vector2Int propPos = new Vector2Int();

        // Plain wall props fill about two thirds of valid edge cells.
        float randomChance = 0.666f;

        if (infection)
        {
            if (GameSession.instance.level < 3)
            {
                // Random.value is never below 0, so below level 3 the infection pass places
                // nothing.
                randomChance = 0;
            }
            else
            {
                // From level 3 the chance comes from Map.map over levels 3 to 10 and is capped at
                // 0.75.
                randomChance = Mathf.Clamp(Map.map(GameSession.instance.level, 3, 10, 0.15f, 0.75f), 0, 0.75f);
            }
        }

        for (int i = 0; i < roomGroup.rooms.Count; i++)
        {
            // Yields one frame per room to spread the instantiation work.
            yield return null;
            propIndices.Clear();

            if (!infection)
            {
                // Two indices are drawn per room, so a single room shows at most two kinds of
                // plain wall prop.
                propIndices.Add(Random.Range(0, wallPropPrefabs.Count));
                propIndices.Add(Random.Range(0, wallPropPrefabs.Count));
            }

            Room tempRoom = roomGroup.rooms[i];

            // Compared against the board's first room, which never gets wall props.
            if (tempRoom == GameSession.instance.currentBoard.rooms[0])
            {
                continue;
            }

            for (int x = tempRoom.min.x; x <= tempRoom.max.x; x++)
            {
                if (Random.value < randomChance)
                {
                    propPos = new Vector2Int(x, tempRoom.min.y);
                    if (IsWallPropPositionValid(tempRoom, propPos, Direction.South))
                    {
                        if (infection)
                        {
                            SpawnWallProp(wallInfectionPrefabs[Random.Range(0, wallInfectionPrefabs.Count)].prefab, Direction.South, propPos, tempRoom);
                        }
                        else
                        {
                            SpawnWallProp(wallPropPrefabs[propIndices[Random.Range(0, propIndices.Count)]].prefab, Direction.South, propPos, tempRoom);
                        }
                    }
                }
                if (Random.value < randomChance)
                {
                    propPos = new Vector2Int(x, tempRoom.max.y);
                    if (IsWallPropPositionValid(tempRoom, propPos, Direction.North))
                    {
                        if (infection)
                        {
                            SpawnWallProp(wallInfectionPrefabs[Random.Range(0, wallInfectionPrefabs.Count)].prefab, Direction.North, propPos, tempRoom);
                        }
                        else
                        {
                            SpawnWallProp(wallPropPrefabs[propIndices[Random.Range(0, propIndices.Count)]].prefab, Direction.North, propPos, tempRoom);
                        }
                    }
                }
            }

            // The column loops skip min.y and max.y because the corner cells were already rolled
            // by the row loops.
            for (int y = tempRoom.min.y + 1; y <= tempRoom.max.y - 1; y++)
            {
                if (Random.value < randomChance)
                {
                    propPos = new Vector2Int(tempRoom.min.x, y);
                    if (IsWallPropPositionValid(tempRoom, propPos, Direction.West))
                    {
                        if (infection)
                        {
                            SpawnWallProp(wallInfectionPrefabs[Random.Range(0, wallInfectionPrefabs.Count)].prefab, Direction.West, propPos, tempRoom);
                        }
                        else
                        {
                            SpawnWallProp(wallPropPrefabs[propIndices[Random.Range(0, propIndices.Count)]].prefab, Direction.West, propPos, tempRoom);
                        }
                    }
                }
                if (Random.value < randomChance)
                {
                    propPos = new Vector2Int(tempRoom.max.x, y);
                    if (IsWallPropPositionValid(tempRoom, propPos, Direction.East))
                    {
                        if (infection)
                        {
                            SpawnWallProp(wallInfectionPrefabs[Random.Range(0, wallInfectionPrefabs.Count)].prefab, Direction.East, propPos, tempRoom);
                        }
                        else
                        {
                            SpawnWallProp(wallPropPrefabs[propIndices[Random.Range(0, propIndices.Count)]].prefab, Direction.East, propPos, tempRoom);
                        }
                    }
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Plans props room by room at random cells and orientations until the room's target amount is
    /// reached or 1000 attempts have been made, marking accepted tiles on the board immediately so
    /// later attempts in the same run collide with them.
    /// </summary>
    public void GenerateFloorPropsInRoomGroup(RoomGroup roomGroup, bool infection, bool initialRoomGroup = false)
    {
        for (int i = 0; i < roomGroup.rooms.Count; i++)
        {
            if (i == 0 && initialRoomGroup)
            {
                continue;
            }
            Room tempRoom = roomGroup.rooms[i];

            int propArea = 0;
            // The target comes from the room's span, (max.x - min.x) × (max.y - min.y), passed
            // through Map.map from the range 0–15 to 0–2 and rounded.
            int propAmount = Mathf.RoundToInt(Map.map((tempRoom.max.x - tempRoom.min.x) * (tempRoom.max.y - tempRoom.min.y), 0, 15, 0, 2));

            if (infection)
            {
                if (GameSession.instance.level < 3)
                {
                    // This leaves the whole method, not just this room, so below level 3 no room
                    // gets infection floor props.
                    return;
                }
                else
                {
                    propAmount = Mathf.RoundToInt(Map.map(GameSession.instance.level, 3, 10, 2, 4));
                    // Infection targets are set by level through Map.map over levels 3 to 10 and
                    // capped at 4, ignoring room size.
                    propAmount = Mathf.Clamp(propAmount, 0, 4);
                }
            }

            int errorIndex = 0;
            // errorIndex caps attempts so a full or cramped room cannot loop forever; rejected
            // attempts still count toward the 1000.
            while (propArea < propAmount && errorIndex < 1000)
            {
                errorIndex++;

                PropPrefab propPrefab = null;
                if (infection)
                {
                    propPrefab = groundInfectionPrefabs[Random.Range(0, groundInfectionPrefabs.Count)];
                }
                else
                {
                    propPrefab = floorPropPrefabs[Random.Range(0, floorPropPrefabs.Count)];
                }
                PropObject propObject = new PropObject();
                propObject.propPrefab = propPrefab;
                // Random.Range(0, 4) gives one of four Direction values.
                propObject.direction = (Direction)Random.Range(0, 4);
                // The + 1 makes max inclusive, since the int Random.Range excludes its upper
                // bound.
                propObject.worldPosition = new Vector2Int(Random.Range(tempRoom.min.x, tempRoom.max.x + 1), Random.Range(tempRoom.min.y, tempRoom.max.y + 1));
                propObject.worldPositionsOccupied = new List<Vector2Int>();
                propObject.room = tempRoom;

                for (int y = 0; y < propPrefab.localPositionsOccupied.Count; y++)
                {
                    Vector2Int pos = propPrefab.localPositionsOccupied[y];

                    int rotateAmount = 0;

                    // Each prefab offset is turned by Tile.RotateOffset once per step: none for
                    // North, one for East, two for South, three for West; e.g. a South-facing
                    // offset is rotated twice before the world position is added.
                    if (propObject.direction == Direction.South)
                    {
                        rotateAmount = 2;
                    }
                    else if (propObject.direction == Direction.East)
                    {
                        rotateAmount = 1;
                    }
                    else if (propObject.direction == Direction.West)
                    {
                        rotateAmount = 3;
                    }

                    for (int r = 0; r < rotateAmount; r++)
                    {
                        pos = Tile.RotateOffset(pos, true);
                    }
                    propObject.worldPositionsOccupied.Add(pos + propObject.worldPosition);
                }

                // Progress is measured by the accepted prop's area, not by prop count, so one
                // large prop can satisfy the target alone.
                if (CanSpawnFloorProp(propObject))
                {
                    propObjects.Add(propObject);
                    propArea += propObject.area;

                    for (int l = 0; l < propObject.worldPositionsOccupied.Count; l++)
                    {
                        Vector2Int worldPosition = propObject.worldPositionsOccupied[l];

                        Tile tile = board[worldPosition.x, worldPosition.y];

                        if (tile != null)
                        {
                            // Blocking props turn their tiles into Item tiles; together with
                            // isProp this also makes CanSpawnFloorProp reject later props on these
                            // tiles.
                            if (propPrefab.blockTiles)
                            {
                                tile.type = TileType.Item;
                            }

                            tile.isProp = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes planning for every prop whose room is in the group: its tiles go back to Flat with
    /// isProp cleared and the plan is dropped from propObjects.
    /// </summary>
    public void RemovePropsFromRoomGroup(RoomGroup roomGroup)
    {
        // Iterating backwards keeps the remaining indices valid while plans are removed.
        for (int i = propObjects.Count - 1; i >= 0; i--)
        {
            PropObject propObject = propObjects[i];

            if (roomGroup.rooms.Contains(propObject.room))
            {
                for (int l = 0; l < propObject.worldPositionsOccupied.Count; l++)
                {
                    Vector2Int worldPosition = propObject.worldPositionsOccupied[l];

                    Tile tile = board[worldPosition.x, worldPosition.y];
                    tile.type = TileType.Flat;
                    tile.isProp = false;
                }
                propObjects.Remove(propObject);
            }
        }
    }

    /// <summary>
    /// Instantiates a single planned floor prop, jittering its facing by up to randomRotationRange
    /// degrees either way and parenting it under its room's prop container.
    /// </summary>
    public void SpawnProp(PropObject propObject)
    {
        float rotation = Tile.DirectionToRotation(propObject.direction);
        rotation += Random.Range(-propObject.propPrefab.randomRotationRange, propObject.propPrefab.randomRotationRange);

        // Board x maps to world x and board y to world z, at ground height.
        GameObject prop = Instantiate(propObject.propPrefab.prefab, new Vector3(propObject.worldPosition.x, 0, propObject.worldPosition.y), Quaternion.Euler(0, rotation, 0));
        prop.transform.parent = propObject.room.boardObject.GetComponent<RoomObject>().propParent.transform;

        // From level 3 there is a level-scaled chance, capped at 0.75, to turn on infection if the
        // object has a Prop component.
        if (GameSession.instance.level >= 3 && Random.value < Mathf.Clamp(Map.map(GameSession.instance.level, 3, 7, 0.25f, 0.75f), 0, 0.75f))
        {
            Prop propComponent = prop.GetComponent<Prop>();
            if (propComponent != null)
            {
                propComponent.EnableInfection();
            }
        }
    }

    /// <summary>
    /// Places one wall prop at an edge cell facing the given direction, with no rotation jitter,
    /// and gives it the same level-based infection roll as SpawnProp.
    /// </summary>
    public void SpawnWallProp(GameObject prefab, Direction direction, Vector2Int position, Room room)
    {
        GameObject prop = Instantiate(prefab, new Vector3(position.x, 0, position.y), Quaternion.Euler(0, Tile.DirectionToRotation(direction), 0), room.boardObject.GetComponent<RoomObject>().propParent.transform);

        if (GameSession.instance.level >= 3 && Random.value < Mathf.Clamp(Map.map(GameSession.instance.level, 3, 7, 0.25f, 0.75f), 0, 0.75f))
        {
            Prop propComponent = prop.GetComponent<Prop>();
            if (propComponent != null)
            {
                propComponent.EnableInfection();
            }
        }
    }

    /// <summary>
    /// Instantiates every plan in the list the same way as SpawnProp, except that the infection
    /// roll uses Map.map over levels 3 to 8 starting at 0.2.
    /// </summary>
    public void SpawnProps(List<PropObject> roomGroupObjects)
    {
        for (int i = 0; i < roomGroupObjects.Count; i++)
        {
            PropObject propObject = roomGroupObjects[i];

            float rotation = Tile.DirectionToRotation(propObject.direction);
            rotation += Random.Range(-propObject.propPrefab.randomRotationRange, propObject.propPrefab.randomRotationRange);

            GameObject prop = Instantiate(propObject.propPrefab.prefab, new Vector3(propObject.worldPosition.x, 0, propObject.worldPosition.y), Quaternion.Euler(0, rotation, 0));
            prop.transform.parent = propObject.room.boardObject.GetComponent<RoomObject>().propParent.transform;

            if (GameSession.instance.level >= 3 && Random.value < Mathf.Clamp(Map.map(GameSession.instance.level, 3, 8, 0.2f, 0.75f), 0, 0.75f))
            {
                Prop propComponent = prop.GetComponent<Prop>();
                if (propComponent != null)
                {
                    propComponent.EnableInfection();
                }
            }
        }
    }

    /// <summary>
    /// Accepts a planned prop only if every tile it covers exists, is Flat, is not the teleporter
    /// and holds no prop, and no side neighbor of any covered tile is a door.
    /// </summary>
    public bool CanSpawnFloorProp(PropObject propObject)
    {
        List<Vector2Int> neighbors = new List<Vector2Int>();

        for (int i = 0; i < propObject.worldPositionsOccupied.Count; i++)
        {
            Vector2Int worldPosition = propObject.worldPositionsOccupied[i];

            Tile tile = board[worldPosition.x, worldPosition.y];

            //Bounds Check
            if (tile == null)
            {
                return false;
            }

            //Ensure the tiles they are occupying are flat tiles, not teleporter tiles, and not occupied by other props
            if (tile.type != TileType.Flat || tile == board.teleporterTile || tile.isProp == true)
            {
                return false;
            }

            //Add to list of potential neighbors for door collision detection
            List<Vector2Int> newNeighbors = new List<Vector2Int>();
            newNeighbors.Add(worldPosition + new Vector2Int(0, 1));
            newNeighbors.Add(worldPosition + new Vector2Int(0, -1));
            newNeighbors.Add(worldPosition + new Vector2Int(1, 0));
            newNeighbors.Add(worldPosition + new Vector2Int(-1, 0));

            for (int j = 0; j < newNeighbors.Count; j++)
            {
                Vector2Int neighbor = newNeighbors[j];

                bool contains = false;
                for (int k = 0; k < neighbors.Count; k++)
                {
                    if (Vector2Int.Equivalent(neighbors[k], neighbor))
                    {
                        contains = true;
                    }
                }
                if (!contains)
                {
                    neighbors.Add(neighbor);
                }
            }
        }

        //Check if adjacent to doors
        for (int i = 0; i < neighbors.Count; i++)
        {
            Vector2Int neighbor = neighbors[i];

            Tile tile = board[neighbor.x, neighbor.y];

            // Null neighbors are off the board and allowed; only an existing Door tile rejects the
            // prop, so props never stand directly beside a doorway.
            if (tile != null && tile.type == TileType.Door)
            {
                return false;
            }
        }

        return true;
    }
}
