using UnityEngine;

[System.Serializable]
public class DamageData
{
	public Creature source;
	public Creature target;
	/// <summary>
	/// The amount of damage to deal
	/// </summary>
	public int amount;
	/// <summary>
	/// The color of the damage effect
	/// </summary>
	public CreatureColor color;
	/// <summary>
	/// Whether or not this attack was lucky and the bonus damage applied.
	/// </summary>
	public bool crit;

	/// <summary>
	/// amount is the final damage. DamageEffect passes it already rounded, after the colour,
	/// multiplier and crit bonuses.
	/// </summary>
	public DamageData(int newAmount, Creature newSource, Creature newTarget, CreatureColor newColor, bool newCrit)
	{
		source = newSource;
		target = newTarget;
		amount = newAmount;
		color = newColor;
		crit = newCrit;
	}
}
