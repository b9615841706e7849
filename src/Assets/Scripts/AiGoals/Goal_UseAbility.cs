using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Goal_UseAbility : Goal {
    [Header("which ability on the AI's ability list?")]
    public int abilityIndex = -1;

    public override bool GoalComplete()
    {
        _myAI.goalStatus = "GoalComplete in UseAbility";

        if (abilityIndex < 0 || abilityIndex >= _myAI.abilities.Length)
        {           
            Debug.LogError("ability index on " + _myAI.gameObject.name + "'s UseAbility goal is out of range, skipping..");
            return true;
        }

        if (_myAI.currentTargetCreature == null)
        {
            return true;
        }

        if (_myAI.currentTargetCreature.dead)
        {
            return true;
        }

        if (!_myAI.creature.canUseAbilities)
        {
            return true;
        }

        if (_myAI.abilities[abilityIndex].useLocation)
        {
            if (!_myAI.abilities[abilityIndex].CanHit(_myAI.creature.currentTile, _myAI.currentTargetCreature.currentTile, 
                _myAI.creature.GetStatValue(StatType.Range)))
            {
                Debug.LogError(_myAI.gameObject.name + "is out of range to attack, skipping..");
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
                    return false;
                }
            }

            Debug.LogWarning(_myAI.gameObject.name + "is out of range to attack, skipping..");
            return true;
        }

        return false;
    }

    public override IEnumerator AttemptGoal()
    {
        _myAI.goalStatus = "Attempting UseAbility";
               
        _myAI.SetActiveAbility(abilityIndex);

        if (_myAI.abilities[abilityIndex].useLocation)
        {
            _myAI.ActivateAbility(_myAI.currentTargetCreature.currentTile.position, _myAI.creature.currentDirection);
        }
        else
        {
            List<Direction> tempDirections = Tile.GetAdjacentDirections(
                Tile.RotationToDirection(
                    Tile.GetRotation(_myAI.creature.currentTile.position,
                    _myAI.currentTargetCreature.currentTile.position)));

            float[] tempDamages = new float[tempDirections.Count];
            Direction attackDirection = Direction.North;

            for (int i = 0; i < tempDirections.Count; i++)
            {
                _myAI.abilities[abilityIndex].CanHit(_myAI.creature.currentTile, _myAI.currentTargetCreature.currentTile, 
                    _myAI.creature.GetStatValue(StatType.Range), tempDirections[i], out tempDamages[i]);
            }

            float maxDamage = -1;
            for (int i = 0; i < tempDamages.Length; i++)
            {
                if (tempDamages[i] > maxDamage)
                {
                   maxDamage = tempDamages[i];
                    attackDirection = tempDirections[i];
                }
            }

           _myAI.ActivateAbility(_myAI.creature.currentTile.position, attackDirection);
        }

        while (_myAI.creature.isActing)
        {            
            yield return null;
        }
    }

}
