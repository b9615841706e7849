using UnityEngine;
using System;

[Serializable]
public class BuffAbility : Ability {    
    public float statMultiplier;

    public float CalculateStatMultiplier(Creature sourceCreature)
    {
        float returnFloat = 1f;

        float finalPower = sourceCreature.GetStatValue(StatType.AbilityPower, true);

        for (int i = 0; i < finalPower - 1; i++)
        {
            returnFloat *= statMultiplier;
        }

        return returnFloat;
    }
}
