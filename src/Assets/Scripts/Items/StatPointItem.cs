using UnityEngine;

public class StatPointItem : Item
{
	public override void EquipItem(Creature creature) {
		base.EquipItem(creature);

		// only give the item to players for now
		Player player = creature.GetComponent<Player>();
		// Non-player creatures still raise the equip event but gain no stat point.
		if (player != null) {
			player.statPoints++;
		}
	}
}
