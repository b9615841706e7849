using UnityEngine;
using System.Collections.Generic;

public class AbilityManager : MonoBehaviour {

    public static AbilityManager instance;

    private List<Ability> allAbilities;
    public List<Ability> genericAbilities;
    public List<DamageAbility> damageAbilities;
    public List<BuffAbility> buffAbilities;
    public List<ProximityAbility> proximityAbilities;
    public List<ShotgunAbility> shotgunAbilities;

    private void Awake()
    {
        instance = this;

        allAbilities = new List<Ability>();

        for (int i = 0; i < genericAbilities.Count; i++)
        {
            allAbilities.Add(genericAbilities[i]);
        }

        for (int i = 0; i < damageAbilities.Count; i++)
        {
            allAbilities.Add(damageAbilities[i]);
        }

        for (int i = 0; i < buffAbilities.Count; i++)
        {
            allAbilities.Add(buffAbilities[i]);
        }

       
        for (int i = 0; i < proximityAbilities.Count; i++)
        {
            allAbilities.Add(proximityAbilities[i]);
        }
        

        for (int i = 0; i < shotgunAbilities.Count; i++)
        {
            allAbilities.Add(shotgunAbilities[i]);
        }
    }  

    public Ability GetAbilityByID(string id)
    {
        return allAbilities.Find(a => a.id == id);
    }
}
