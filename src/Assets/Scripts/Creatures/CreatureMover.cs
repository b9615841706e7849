/*
 * Plans a move path for one creature tile by tile and draws it with arrow objects. StartMoving
 * seeds tileList with the creature's current tile, AddMove extends or backtracks the path one
 * direction at a time, and ConfirmMoving hands the path to the creature or cancels it. After each
 * change the arrows are rebuilt, listeners are told through the events, and GameSession recomputes
 * which enemies the path would aggro. Those enemy lists are applied on confirm and cleared on
 * cancel. Door tiles cost no movement, and numDoors tracks them for the move limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CreatureMover : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently awakened mover is the one reached through instance.
    /// </summary>
    public static CreatureMover instance;

    public delegate void ActionHandler();

    public delegate void CreatureHandler(Creature creature);
    public event CreatureHandler StartMove;
    public event CreatureHandler UpdateMove;
    public event CreatureHandler CancelMove;
    public event CreatureHandler ConfirmMove;
    public event ActionHandler Destroyed;

    public Creature creature;

    public bool movingCreature;
    public List<Tile> tileList;
    public List<GameObject> arrowObjects;
    public GameObject arrowObjectPrefab;
    public Mesh starterMesh;
    public Mesh starterLineMesh;
    public Mesh arrowMesh;
    public Mesh lineMesh;
    public Mesh cornerMesh;

    public Material normalArrowMaterial;
    public Material xrayArrowMaterial;

    public List<Creature> aggroedEnemies;
    public List<Creature> unaggroedEnemies;

    /// <summary>
    /// The start tile sits in tileList while planning, hence the +1; door tiles are free, and
    /// stopping on a door into an undiscovered room costs one. For example, move distance 4 and
    /// path [start, A, door, B] give 4 - (4 - 1) + 1 - 0 = 2.
    /// </summary>
    public int movesRemaining
    {
        get
        {
            if (creature == null) { return 0; }
            return creature.GetMoveDistance() - (tileList.Count - numDoors) + (isMoving ? 1 : 0) - (isDiscovering ? 1 : 0);
        }
    }
    private int numDoors;
    public bool isDiscovering;

    private void RaiseStartMove(Creature movingCreature) {
        // Each Raise method checks for subscribers first, so firing with no listeners does
        // nothing.
        if (StartMove != null) { StartMove(movingCreature); }
    }
    private void RaiseUpdateMove(Creature movingCreature)
    {
        if (UpdateMove != null) { UpdateMove(movingCreature); }
    }
    private void RaiseCancelMove(Creature movingCreature)
    {
        if (CancelMove != null) { CancelMove(movingCreature); }
    }
    private void RaiseConfirmMove(Creature movingCreature)
    {
        if (ConfirmMove != null) { ConfirmMove(movingCreature); }
    }
    private void RaiseDestroyed()
    {
        if (Destroyed != null) { Destroyed(); }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        RaiseDestroyed();
    }

    /// <summary>
    /// Counts as planning as long as the path holds at least the start tile.
    /// </summary>
    public bool isMoving
    {
        get
        {
            return tileList.Count > 0;
        }
    }

    /// <summary>
    /// First the arrow pool is resized to one object per tile, with each loop capped at 1000
    /// passes. Then meshes and rotations are set, where a yaw of 0, 90, 180 or 270 means facing
    /// north, east, south or west.
    /// </summary>
    private void UpdateArrowObjects() {
        float arrowHeight = 0.05f;
        int arrowSafetyValve = 0;
        while (arrowObjects.Count > tileList.Count && arrowSafetyValve < 1000)
        {
            arrowSafetyValve++;
            var arrowObjectToRemove = arrowObjects[arrowObjects.Count - 1];
            arrowObjects.Remove(arrowObjectToRemove);
            Destroy(arrowObjectToRemove);
        }

        arrowSafetyValve = 0;
        while (arrowObjects.Count < tileList.Count && arrowSafetyValve < 1000)
        {
            arrowSafetyValve++;
            var newArrow = Instantiate(arrowObjectPrefab, Vector3.zero, Quaternion.identity);
            newArrow.transform.parent = transform;
            arrowObjects.Add(newArrow);
        }

        // A lone start tile gets the starter mesh with no rotation, because there is no neighbour
        // to face.
        if (tileList.Count == 1)
        {
            var arrowObject = arrowObjects[0];
            arrowObject.transform.rotation = Quaternion.identity;
            arrowObject.transform.position = tileList[0].GetWorldPosition() + new Vector3(0, arrowHeight, 0);
            arrowObject.GetComponent<MeshFilter>().mesh = starterMesh;
        }
        else
        {
        for (int i = 0; i < tileList.Count; i++)
        {
            var oldTile = tileList[i];
            var northTile = oldTile.connections.Find(c => c.direction == Direction.North).connectedTile;
            var southTile = oldTile.connections.Find(c => c.direction == Direction.South).connectedTile;
            var eastTile = oldTile.connections.Find(c => c.direction == Direction.East).connectedTile;
            var westTile = oldTile.connections.Find(c => c.direction == Direction.West).connectedTile;
            var arrowObject = arrowObjects[i];

            Vector3 newRotation = new Vector3();
            arrowObject.transform.localScale = Vector3.one;

            arrowObject.transform.position = oldTile.GetWorldPosition() + new Vector3(0, arrowHeight, 0);

            // The first arrow faces the next tile; for example, a next tile to the east gives yaw
            // 90.
            if (i == 0)
            {
                var newTile = tileList[i + 1];
                arrowObject.GetComponent<MeshFilter>().mesh = starterLineMesh;
                if (newTile == northTile)
                {
                    newRotation.y = 0;
                }
                else if (newTile == eastTile)
                {
                    newRotation.y = 90;
                }
                else if (newTile == southTile)
                {
                    newRotation.y = 180;
                }
                else if (newTile == westTile)
                {
                    newRotation.y = 270;
                }

            }
            else if (i == tileList.Count - 1)
            {
                var prevTile = tileList[i - 1];
                arrowObject.GetComponent<MeshFilter>().mesh = arrowMesh;
                if (prevTile == southTile)
                {
                    newRotation.y = 0;
                }
                else if (prevTile == westTile)
                {
                    newRotation.y = 90;
                }
                else if (prevTile == northTile)
                {
                    newRotation.y = 180;
                }
                else if (prevTile == eastTile)
                {
                    newRotation.y = 270;
                }
            }
            else
            {
                var prevTile = tileList[i - 1];
                var newTile = tileList[i + 1];
                arrowObject.GetComponent<MeshFilter>().mesh = lineMesh;
                // A middle tile whose neighbours are on opposite sides gets a straight line; any
                // other pair is a turn and gets the corner mesh.
                if (prevTile == southTile && newTile == northTile)
                {
                    newRotation.y = 0;
                }
                else if (prevTile == northTile && newTile == southTile)
                {
                    newRotation.y = 180;
                }
                else if (prevTile == westTile && newTile == eastTile)
                {
                    newRotation.y = 90;
                }
                else if (prevTile == eastTile && newTile == westTile)
                {
                    newRotation.y = 270;
                }
                else
                {
                    arrowObject.GetComponent<MeshFilter>().mesh = cornerMesh;
                    if (prevTile == southTile && newTile == eastTile)
                    {
                        newRotation.y = 0;
                    }
                    else if (prevTile == westTile && newTile == southTile)
                    {
                        newRotation.y = 90;
                    }
                    else if (prevTile == northTile && newTile == westTile)
                    {
                        newRotation.y = 180;
                    }
                    else if (prevTile == eastTile && newTile == northTile)
                    {
                        newRotation.y = 270;
                    }
                    else
                    {
                        // Turns in the other sense reuse the corner mesh, mirrored by a negative x
                        // scale.
                        arrowObject.transform.localScale = new Vector3(-1, 1, 1);

                        if (prevTile == southTile && newTile == westTile)
                        {
                            newRotation.y = 0;
                        }
                        else if (prevTile == westTile && newTile == northTile)
                        {
                            newRotation.y = 90;
                        }
                        else if (prevTile == northTile && newTile == eastTile)
                        {
                            newRotation.y = 180;
                        }
                        else if (prevTile == eastTile && newTile == southTile)
                        {
                            newRotation.y = 270;
                        }
                    }
                }
            }
            arrowObject.transform.rotation = Quaternion.Euler(newRotation);
        }
        }
    }

    /// <summary>
    /// Door tiles are recounted from scratch, so the count stays right after tiles are removed from
    /// any position.
    /// </summary>
    private void UpdateNumDoors()
    {
        numDoors = 0;
        for (int i = 0; i < tileList.Count; i++)
        {
            var tile = tileList[i];
            if (tile.type == TileType.Door) { numDoors++; }
        }
    }

    /// <summary>
    /// Ignored while a path is already being planned or while the creature is still walking a
    /// previous move.
    /// </summary>
    public void StartMoving(Creature newCreature) {
        if (isMoving) { return; }
        if (newCreature.isMoving) { return; }

        creature = newCreature;
        tileList.Add(creature.currentTile);
        UpdateArrowObjects();
        aggroedEnemies = new List<Creature>();
        unaggroedEnemies = new List<Creature>();
        GameSession.instance.GetAggroedEnemies(tileList, creature, out aggroedEnemies, out unaggroedEnemies);

        RaiseStartMove(creature);
    }

    /// <summary>
    /// CancelMove is raised before creature is cleared, so handlers still receive the creature
    /// whose plan was dropped. Every enemy in both lists then has its potential aggro cleared
    /// through its AI component.
    /// </summary>
    public void CancelMoving() {
        tileList.Clear();
        numDoors = 0;
        UpdateArrowObjects();
        isDiscovering = false;
        RaiseCancelMove(creature);
        creature = null;
        for (int i = 0; i < aggroedEnemies.Count; i++)
        {
            aggroedEnemies[i].GetComponent<AI>().ClearPotentialAggro();
        }
        for (int i = 0; i < unaggroedEnemies.Count; i++)
        {
            unaggroedEnemies[i].GetComponent<AI>().ClearPotentialAggro();
        }
        aggroedEnemies = new List<Creature>();
        unaggroedEnemies = new List<Creature>();
    }

    /// <summary>
    /// A path of two or more tiles ending on an empty tile is committed and returns true. A shorter
    /// path is cancelled and also returns true. A path ending on a tile with an occupier, such as a
    /// teammate passed through, is kept and returns false.
    /// </summary>
    public bool ConfirmMoving() {
        if (tileList.Count >= 2)
        {
            if (tileList[tileList.Count - 1].occupier == null)
            {
                // If an item cache lists the final tile among its neighbours, its prompt opens
                // before the move starts.
                var cache = GameSession.instance.currentBoard.itemCaches.Find(i => i.neighborTiles.Contains(tileList[tileList.Count - 1]));
                if (cache != null)
                {
                    DebugUIManager.instance.OpenItemPrompt(cache);
                }
            }

        }

        if (tileList.Count >= 2)
        {
            if (tileList[tileList.Count - 1].occupier == null)
            {
                // The start tile is dropped so the creature receives only the tiles it walks to.
                tileList.RemoveAt(0);
                creature.AddMovement(tileList, true);
                creature.StartMoving();

                // This is raised before the path is cleared, so handlers can still read the
                // remaining tiles.
                RaiseConfirmMove(creature);
                tileList.Clear();
                isDiscovering = false;
                numDoors = 0;
                UpdateArrowObjects();

                // The enemy lists come from the last GetAggroedEnemies call in StartMoving or
                // AddMove, so they match the confirmed path.
                GameSession.instance.AggroAndUnaggroEnemies(creature, aggroedEnemies, unaggroedEnemies);
                aggroedEnemies.Clear();
                unaggroedEnemies.Clear();

                return true;
            }
        }
        else
        {
            CancelMoving();
            return true;
        }
        UpdateArrowObjects();
        return false;
    }

    /// <summary>
    /// Returns true only when the path grows; backtracking, blocked steps and calls made when not
    /// planning all return false. Arrows, events and aggro lists are refreshed either way.
    /// </summary>
    public bool AddMove(Direction direction) {
        bool didMove = false;
        if (isMoving) {
            var currentTile = tileList[tileList.Count - 1];
            Tile newTile = currentTile.connections.Find(c => c.direction == direction).connectedTile;
            Tile previousTile = null;
            if (tileList.Count > 1) { previousTile = tileList[tileList.Count - 2]; }

            if (newTile != null )
            {
                // Only door and flat tiles can be entered; any other tile type stops the step.
                if(newTile.type == TileType.Door || newTile.type == TileType.Flat)
                {
                    // Stepping back onto the previous tile undoes the last step. Trailing doors
                    // are then popped too, so backing out of a door-plus-destination pair removes
                    // both.
                    if (newTile == previousTile)
                    {
                        tileList.RemoveAt(tileList.Count - 1);
                        while (tileList.Count > 0 && tileList[tileList.Count-1].type == TileType.Door)
                        {
                            tileList.RemoveAt(tileList.Count - 1);
                        }
                        UpdateNumDoors();
                        isDiscovering = false;
                    }
                    else if (!tileList.Contains(newTile))
                    {
                        var distance = creature.GetMoveDistance();
                        // The start tile counts here, so with distance 3 the path can grow from 1
                        // to 2 to 3 to 4 tiles, after which 4 <= 3 fails, giving three steps.
                        // Doors are excluded from the count.
                        if (tileList.Count - numDoors <= distance)
                        {
                            // Empty tiles and tiles held by the same team can be crossed; any tile
                            // held by another team blocks the step.
                            if(newTile.occupier == null || newTile.occupier.teamID == creature.teamID )
                            {
                                // A path ending on a door, which only happens while discovering,
                                // cannot be extended further.
                                if (currentTile.type != TileType.Door)
                                {
                                    if (newTile.type == TileType.Door)
                                    {
                                        // The tile beyond the door, one more step in the same
                                        // direction, is found through the board.
                                        Vector2Int newTilePos = newTile.position + Tile.DirectionToOffset(direction);
                                        Tile destinationTile = GameSession.instance.currentBoard[newTilePos.x, newTilePos.y];
                                        Room discoverRoom = destinationTile.sourceRoom;
                                        bool isOccupied = destinationTile.occupier != null && destinationTile.occupier.teamID != creature.teamID;
                                        if (!isOccupied)
                                        {
                                            // Into a discovered room, the door and the tile beyond
                                            // are added together, so the step lands past the door.
                                            // Into an undiscovered room, only the door is added
                                            // and isDiscovering is set.
                                            if (discoverRoom.discovered)
                                            {
                                                tileList.Add(newTile);
                                                tileList.Add(destinationTile);
                                                didMove = true;
                                            }
                                            else
                                            {
                                                tileList.Add(newTile);
                                                isDiscovering = true;
                                                didMove = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        tileList.Add(newTile);
                                        didMove = true;
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
        }
        UpdateNumDoors();
        UpdateArrowObjects();
        RaiseUpdateMove(creature);
        GameSession.instance.GetAggroedEnemies(tileList, creature, out aggroedEnemies, out unaggroedEnemies);
        return didMove;
    }

    /// <summary>
    /// Cuts the path back to its first tile, so it needs at least one tile in the list.
    /// </summary>
    public void ResetPath() {
        tileList = tileList.GetRange(0, 1);
        UpdateNumDoors();
        UpdateArrowObjects();
        RaiseUpdateMove(creature);
    }

    /// <summary>
    /// Starts each mover with a fresh, empty path.
    /// </summary>
    void Start () {
        tileList = new List<Tile>();
    }
}
