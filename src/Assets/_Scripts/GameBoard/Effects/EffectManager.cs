/*
 * Gathers the effects configured in five typed lists into one list when Awake runs, so they can be
 * found by ID. The lists are merged in this order: damage, buff, freeze, utility belt, cloak.
 * GetEffectByID returns the first match in that order, so a duplicate ID resolves to the earlier
 * list, and it returns null when no ID matches. Lookups only work after Awake has filled
 * allEffects.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour
{
	private List<Effect> allEffects;
	public List<DamageEffect> damageEffects;
	public List<BuffEffect> buffEffects;
	public List<FreezeEffect> freezeEffects;
	public List<UtilityBeltEffect> utilityBeltEffects;
	public List<CloakEffect> cloakEffects;

	public static EffectManager instance;

	void Awake()
	{
		instance = this;
		
		allEffects = new List<Effect>();
		for(int i = 0; i < damageEffects.Count; i++)
		{
			allEffects.Add(damageEffects[i]);
		}
		for(int i = 0; i < buffEffects.Count; i++)
		{
			allEffects.Add(buffEffects[i]);
		}
		for(int i = 0; i < freezeEffects.Count; i++)
		{
			allEffects.Add(freezeEffects[i]);
		}
		for(int i = 0; i < utilityBeltEffects.Count; i++)
		{
			allEffects.Add(utilityBeltEffects[i]);
		}
		for(int i = 0; i < cloakEffects.Count; i++)
		{
			allEffects.Add(cloakEffects[i]);
		}
	}

	public Effect GetEffectByID(string id)
	{
		return allEffects.Find(e => e.id == id);
	}
}
