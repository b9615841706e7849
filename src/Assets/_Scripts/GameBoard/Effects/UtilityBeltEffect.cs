/*
 * Effect that grants its target two extra actions on every activation, after the base sound and
 * particles.
 */
using UnityEngine;

[System.Serializable]
public class UtilityBeltEffect : Effect
{
	public UtilityBeltEffect()
	{

	}
	
	public override void ActivateEffect(Creature target, Creature source, bool initial, params object[] parameters)
	{
		base.ActivateEffect(target, source, initial, parameters);
		
		target.actionsLeft += 2;
	}
}
