using UnityEngine;

public class AbilityItem : Item
{
	public string abilityID;

	/// <summary>
	/// Raises the base equip event, then hands this item to the creature's item component if it has
	/// one.
	/// </summary>
	public override void EquipItem(Creature creature) {
		base.EquipItem(creature);

		CreatureItem creatureItem = creature.creatureItem;
		if (creatureItem != null) {
			creatureItem.EquipItem(this);
		}
	}
}
