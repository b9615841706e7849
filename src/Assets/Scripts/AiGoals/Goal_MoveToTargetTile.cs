/*
 * AI goal that moves the creature along the AI's path toward currentTargetTile, limited to its
 * move distance plus any doors on the way. It is complete when there is no target tile, when the
 * creature cannot move, or when the creature already stands on the target tile. AttemptGoal starts
 * the move and waits each frame until movement ends. It then clears the AI's path cache so later
 * goals path from the new position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Goal_MoveToTargetTile : Goal {
    public GameObject debugCube;

    //tiles will have an added source room, can use that for pathing

    public override bool GoalComplete()
    {
        _myAI.goalStatus = "GoalComplete MoveToTargetTile";

        if (_myAI.currentTargetTile == null)
        {
            return true;
        }

        if (!_myAI.creature.canMove)
        {
            return true;
        }

        if (_myAI.currentTargetTile == _myAI.creature.currentTile)
        {            
            return true;
        }

        return false;
    }

    public override IEnumerator AttemptGoal()
    {
        _myAI.goalStatus = "Attempting MoveToTargetTile";

        StartMove();

        while (_myAI.creature.isMoving)
        {            
            yield return null;
        }

        _myAI.ClearPathCache();
    }

    void StartMove()
    {
        PFPath newPath = _myAI.GetPath(_myAI.currentTargetTile, true);

        if (newPath != null)
        {            
            int doorBuffer = newPath.GetNumberOfDoors(_myAI.creature.GetMoveDistance());

            //move distance plus the number of doors on the way
            List<Tile> tempTiles = newPath.tiles.GetRange(0, Mathf.Min(_myAI.creature.GetMoveDistance() + doorBuffer, newPath.tiles.Count));

            if (PlatformManager.IsUsingPlatform(PlatformManager.Platform.Debug))
            {
                // The debug markers show the whole path, not only the part walked this turn.
                for (int i = 0; i < newPath.tiles.Count; i++)
                {
                    GameObject pathCube = Instantiate(debugCube);
                    pathCube.transform.position = newPath.tiles[i].GetWorldPosition();
                    pathCube.transform.localScale = Vector3.one * 0.25f;
                    pathCube.GetComponent<Renderer>().material.color = Color.red;
                    Destroy(pathCube, 3f);
                }
            }

            // Aggro is worked out over the shortened tile list that the creature will actually
            // walk.
            _myAI.AggroAndDeaggroCreatures(tempTiles);            
            _myAI.creature.AddMovement(tempTiles, false);
            _myAI.creature.StartMoving();
        }
        else
        {  
            Debug.LogError("movement path not valid, skipping..");                        
            _myAI.SkipAction();
        }
    }
}
