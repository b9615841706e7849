/*
 * Effect that, after the base sound and particles, cloaks its target when activated and uncloaks
 * the same target when it ends.
 */
using UnityEngine;

[System.Serializable]
public class CloakEffect : Effect
{
	public CloakEffect()
	{
		
	}

	public override void ActivateEffect(Creature target, Creature source, bool initial, params object[] parameters)
	{
		base.ActivateEffect(target, source, initial, parameters);
		
		target.Cloak();
	}
	
	public override void EndEffect(Creature target, Creature source, params object[] parameters)
	{
		base.EndEffect(target, source, parameters);
		
		target.Uncloak();
	}
}
