/*
 * AI goal that chooses the tile from which the creature can use one of its abilities on its
 * current target, and stores it as the AI's currentTargetTile, which Goal_MoveToTargetTile reads.
 * The goal counts as done once a target tile exists, when there is no target creature, or when the
 * ability index is out of range. AttemptGoal calls PickTargetTile and skips the action if nothing
 * is found. PickTargetTile first checks whether the creature can hit from where it stands. If not,
 * it scans tiles around the target in widening passes and picks the candidate with the shortest
 * path that can attack, or failing that, the candidate whose path to the target is shortest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Goal_FindAbilityVantage : Goal{
    public GameObject debugCylinder;
    /// <summary>
    /// The default of -1 fails the range check in GoalComplete, so it has to be set to a real
    /// index.
    /// </summary>
    public int abilityIndex = -1;

    //tiles will have an added source room, can use that for pathing

    public override bool GoalComplete()
    {
        _myAI.goalStatus = "GoalComplete FindAbilityVantage";

        if (_myAI.currentTargetCreature == null)
        {
            return true;
        }

        if (abilityIndex < 0 || abilityIndex >= _myAI.abilities.Length)
        {
            Debug.LogError("ability index on " + _myAI.gameObject.name + "'s FindAbilityVantage goal is out of range, skipping..");
            return true;
        }

        // The goal only runs while no target tile is chosen.
        if (_myAI.currentTargetTile != null)
        {
            return true;
        }

        return false;
    }

    public override IEnumerator AttemptGoal()
    {
        _myAI.goalStatus = "Attempting FindAbilityVantage";


        if (!PickTargetTile())
        {
            Debug.LogWarning("no target tile could be chosen for: " + _myAI.gameObject.name + ", skipping..");
            _myAI.SkipAction();
        }
              
        yield return null;
    }      

    bool PickTargetTile()
    {
        if (_myAI.currentTargetCreature == null)
        {            
            Debug.LogError("attempting movement goal on " + _myAI.gameObject.name + " without any current target? skip action..");
            _myAI.SkipAction();

            return false;
        }

        // Location abilities use the Manhattan-distance CanHit, and directional ones test aim
        // directions around the bearing to the target.
        if (_myAI.abilities[abilityIndex].useLocation)
        {
            if (_myAI.abilities[abilityIndex].CanHit(_myAI.creature.currentTile, _myAI.currentTargetCreature.currentTile, _myAI.creature.GetStatValue(StatType.Range)))
            {               
                // Choosing the current tile means the creature stays put. Goal_MoveToTargetTile
                // treats that as already complete.
                _myAI.currentTargetTile = _myAI.creature.currentTile;
                return true;
            }            
        }
        else
        {
            List<Direction> tempDirections = Tile.GetAdjacentDirections(
                Tile.RotationToDirection(
                    Tile.GetRotation(_myAI.creature.currentTile.position,
                    _myAI.currentTargetCreature.currentTile.position)));

            for (int i = 0; i < tempDirections.Count; i++)
            {
                if (_myAI.abilities[abilityIndex].CanHit(_myAI.creature.currentTile, _myAI.currentTargetCreature.currentTile, 
                    _myAI.creature.GetStatValue(StatType.Range), tempDirections[i]))
                {
                    _myAI.currentTargetTile = _myAI.creature.currentTile;
                    return true;
                }
            }
        }
                     

        // The first pass takes every tile within Range of the target. Later passes take only the
        // ring at Range plus the pass number.
        List<Tile> tempTiles = GameSession.instance.currentBoard.GetTilesInRadius(_myAI.currentTargetCreature.currentTile.position, _myAI.creature.GetStatValue(StatType.Range));
        List<Tile> attackableTiles = new List<Tile>();
        List<Tile> pathableTiles = new List<Tile>();

        int radius = 0;
        // At most five passes. With Range 3 they cover tiles within 3, then the rings at 4, 5, 6
        // and 7, stopping early once any candidate turns up.
        while (attackableTiles.Count == 0 && pathableTiles.Count == 0 && radius < 5)
        {
            LookForValidTiles(tempTiles, ref attackableTiles, ref pathableTiles);

            radius++;

            //set up for the next potential loop in case another is needed            
            if (attackableTiles.Count == 0 && pathableTiles.Count == 0 && radius < 5)
            {
                tempTiles = GameSession.instance.currentBoard.GetTilesAtRadius(
                    _myAI.currentTargetCreature.currentTile.position, _myAI.creature.GetStatValue(StatType.Range) + radius);
            }
        }

        // A tile without a path scores int.MaxValue, which ties this starting value, so the coin
        // flip below can still pick it.
        int distance = int.MaxValue;
        int currentDistance;        

        if (attackableTiles.Count > 0)
        {
            for (int i = 0; i < attackableTiles.Count; i++)
            {
                // Ranks attack tiles by path distance from the creature.
                PFPath attackPath = _myAI.GetPath(attackableTiles[i], true);
                currentDistance = attackPath == null ? int.MaxValue : attackPath.distance;

                if (currentDistance < distance)
                {
                    distance = currentDistance;
                    _myAI.currentTargetTile = attackableTiles[i];
                }
                else if (currentDistance == distance)
                {
                    // On a tie, the later tile replaces the current choice half of the time.
                    if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                    {
                        distance = currentDistance;
                        _myAI.currentTargetTile = attackableTiles[i];
                    }
                }
            }
        }
        else
        {
            PathQuery query = new PathQuery(GameSession.instance.currentBoard, null, _myAI.currentTargetCreature.currentTile,
                _myAI.properties.movementTerrain, true, false, string.Empty);

            // The creature's own tile is included, so staying put competes with the reachable
            // tiles.
            pathableTiles.Add(_myAI.creature.currentTile);

            for (int i = 0; i < pathableTiles.Count; i++)
            {
                query.startTile = pathableTiles[i];
                // Measures from each candidate to the target, so the candidate nearest the target
                // by path wins.
                PFPath potentialPath = PFSolverDijkstra.Pathfind(query);
                currentDistance = potentialPath == null ? int.MaxValue : potentialPath.distance;
                

                if (currentDistance < distance)
                {
                    distance = currentDistance;
                    _myAI.currentTargetTile = pathableTiles[i];
                }
                else if (currentDistance == distance)
                {
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        distance = currentDistance;
                        _myAI.currentTargetTile = pathableTiles[i];
                    }
                }
            }
        }
       
        //did it get through all of the tiles and still not have a target tile? 
        if (_myAI.currentTargetTile != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sorts the given tiles into pathableTiles and attackableTiles. A tile only counts if it is
    /// enterable, reachable by path and in a discovered room. Door tiles are not candidates
    /// themselves; instead the tiles on both sides of the door are appended to the list, and the
    /// loop reaches them in the same pass because it re-reads Count.
    /// </summary>
    void LookForValidTiles(List<Tile> tempTiles, ref List<Tile> attackableTiles, ref List<Tile> pathableTiles)
    {
        List<Direction> directions = new List<Direction>();
        Tile tempTile;
        int aiMoveDistanceBuffer;

        //search for useable tiles, add any new nieghbor tiles after                    
        for (int j = 0; j < tempTiles.Count; j++)
        {
            //is it still possible, after adding new tiles?
            if ((tempTiles[j].type & _myAI.properties.movementTerrain) == 0 || tempTiles[j].occupier != null || tempTiles[j].isProp)
            {
                continue;
            }

            if (tempTiles[j].type == TileType.Door)
            {
                // A door facing North or South connects the tiles above and below it. Any other
                // door connects the tiles to its left and right.
                if (tempTiles[j].direction == Direction.North || tempTiles[j].direction == Direction.South)
                {
                    tempTile = GameSession.instance.currentBoard[tempTiles[j].position.x, tempTiles[j].position.y + 1];

                    if ((tempTile.type & _myAI.properties.movementTerrain) != 0 && tempTile.occupier == null && !tempTile.isProp)
                    {
                        tempTiles.Add(tempTile);
                    }

                    tempTile = GameSession.instance.currentBoard[tempTiles[j].position.x, tempTiles[j].position.y - 1];
                    if ((tempTile.type & _myAI.properties.movementTerrain) != 0 && tempTile.occupier == null && !tempTile.isProp)
                    {
                        tempTiles.Add(tempTile);
                    }
                }
                else
                {
                    tempTile = GameSession.instance.currentBoard[tempTiles[j].position.x + 1, tempTiles[j].position.y];

                    if ((tempTile.type & _myAI.properties.movementTerrain) != 0 && tempTile.occupier == null && !tempTile.isProp)
                    {
                        tempTiles.Add(tempTile);
                    }

                    tempTile = GameSession.instance.currentBoard[tempTiles[j].position.x - 1, tempTiles[j].position.y];
                    if ((tempTile.type & _myAI.properties.movementTerrain) != 0 && tempTile.occupier == null && !tempTile.isProp)
                    {
                        tempTiles.Add(tempTile);
                    }
                }
            }
            else if (tempTiles[j].type != TileType.Door && tempTiles[j].occupier == null)
            {
                if (_myAI.GetPath(tempTiles[j], true) != null)
                {
                    //can potentially move a little bit extra to get past a door
                    aiMoveDistanceBuffer = Mathf.Min((_myAI.creature.GetMoveDistance() * 2) - 1, _myAI.GetPath(tempTiles[j], true).tiles.Count - 1);

                    //find out if a path would go through a door, and allow movement through it for seeking targets
                    aiMoveDistanceBuffer = Mathf.Min(aiMoveDistanceBuffer + _myAI.GetPath(tempTiles[j], true).GetNumberOfDoors(aiMoveDistanceBuffer), _myAI.GetPath(tempTiles[j], true).tiles.Count - 1);

                    // The candidate is rejected if the tile at that path index is occupied or is a
                    // door.
                    if (tempTiles[j].sourceRoom.discovered && _myAI.GetPath(tempTiles[j], true).tiles[aiMoveDistanceBuffer].occupier == null &&
                    _myAI.GetPath(tempTiles[j], true).tiles[aiMoveDistanceBuffer].type != TileType.Door)
                    {
                        pathableTiles.Add(tempTiles[j]);

                        // On the debug platform, each accepted tile is marked with a flat blue
                        // cylinder for 5 seconds.
                        if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug) && debugCylinder != null)
                        {
                            GameObject debugCube = Instantiate(debugCylinder);
                            debugCube.transform.position = tempTiles[j].GetWorldPosition();
                            Vector3 newScale = Vector3.one * 0.5f;
                            newScale.y = 0.25f;
                            debugCube.transform.localScale = newScale;
                            debugCube.GetComponent<Renderer>().material.color = Color.blue;
                            Destroy(debugCube, 5f);
                        }

                        if (_myAI.abilities[abilityIndex].useLocation)
                        {
                            if (_myAI.abilities[abilityIndex].CanHit(tempTiles[j], _myAI.currentTargetCreature.currentTile,
                                                            _myAI.creature.GetStatValue(StatType.Range)))
                            {
                                attackableTiles.Add(tempTiles[j]);
                            }
                        }
                        else
                        {
                            directions = Tile.GetAdjacentDirections(
                                Tile.RotationToDirection(
                                    Tile.GetRotation(tempTiles[j].position,
                                    _myAI.currentTargetCreature.currentTile.position)));

                            for (int i = 0; i < directions.Count; i++)
                            {
                                // One working direction is enough to mark the tile as attackable.
                                if (_myAI.abilities[abilityIndex].CanHit(tempTiles[j], _myAI.currentTargetCreature.currentTile,
                                    _myAI.creature.GetStatValue(StatType.Range), directions[i]))
                                {
                                    attackableTiles.Add(tempTiles[j]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
