/*
 * Effect that deals damage from a base value, the attack color, a multiplier and a random crit.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DamageEffect : Effect
{
	public int damage;

	public const float COLOR_DAMAGE = 1.49f;
	public const float CRIT_CHANCE = 0.07f;

	public DamageEffect()
	{

	}

	/// <summary>
	/// Expects parameters[0] to hold the color and parameters[1] a float multiplier. For example,
	/// damage 10 against a target of the same color gives 14.9, times 2 gives 29.8, and rounds to
	/// 30, or to 45 after a crit (44.7).
	/// </summary>
	public override void ActivateEffect(Creature target, Creature source, bool initial, params object[] parameters)
	{
		base.ActivateEffect(target, source, initial, parameters);
		CreatureColor attackColor = (CreatureColor)((int)parameters[0]);
		float amount = damage;
		if (attackColor == target.color)
		{
			amount *= COLOR_DAMAGE;
		}
		amount *= (float)parameters[1];
		bool crit = UnityEngine.Random.value < CRIT_CHANCE;
		if (crit)
			amount *= 1.5f;
		DamageData data = new DamageData(Mathf.RoundToInt(amount), source, target, attackColor, crit);
		target.TakeDamage(data);
	}
}
