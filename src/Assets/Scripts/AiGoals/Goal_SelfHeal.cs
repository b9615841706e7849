/*
 * AI goal that makes the creature use a chosen ability on its own tile once its health falls below
 * a fraction of its maximum. It then waits turnCooldown refreshes before it may heal again. Each
 * completion check also recomputes the heal amount held in the ability's parameters.
 */
using UnityEngine;
using System.Collections;

public class Goal_SelfHeal : Goal{
    public int abilityIndex;

    [Space(10f)]
    public float percentToHeal;
    public float healthThreshold;

    [Space(10f)]
    public int turnCooldown;
    private int currentCooldown;

    public override void InitializeGoal(AI newAI)
    {
        base.InitializeGoal(newAI);

        // Slot 0 of this ability's parameters is set to no colour. abilityParameters must already
        // hold this index with at least two slots.
        _myAI.abilityParameters[abilityIndex][0] = CreatureColor.None;
    }

    public override void RefreshGoal()
    {
        base.RefreshGoal();

        if (currentCooldown > 0)
        {
            currentCooldown--;
        }
    }

    public override bool GoalComplete()
    {
        _myAI.goalStatus = "GoalComplete SelfHeal";
        // Example: percentToHeal 0.3 with max health 100 gives 0.3 / 1.5 * 100 = 20. It is
        // recomputed on every check, so it follows changes to max health.
        _myAI.abilityParameters[abilityIndex][1] = (percentToHeal / 1.5f) * (float)_myAI.creature.GetMaxHealthValue(true);

        if (!_myAI.creature.canUseAbilities)
        {
            return true;
        }

        // Example: 40 of 100 health is 0.4, which is below a threshold of 0.5, so the heal runs if
        // the cooldown has expired.
        if ((_myAI.creature.health / (float)_myAI.creature.GetMaxHealthValue(true)) < healthThreshold)
        {
            if (currentCooldown <= 0)
            {
                return false;
            }            
        }

        return true;
    }

    public override IEnumerator AttemptGoal()
    {
        _myAI.goalStatus = "Attempting SelfHeal";

        _myAI.SetActiveAbility(abilityIndex);

        Debug.Log("ACTIVATING SELF HEAL");
        // Aims at Center. Ability.GetAffectedTiles turns Center into North only for location
        // abilities.
        _myAI.ActivateAbility(_myAI.creature.currentTile.position, Direction.Center);

        currentCooldown = turnCooldown;            

        while (_myAI.creature.isActing)
        {
            yield return null;
        }
    }        
}
