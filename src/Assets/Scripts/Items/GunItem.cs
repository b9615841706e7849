/*
 * Equipping clears every cooldown on the creature, then passes this item to its gun component; the
 * AirConsole data comes from the gun instead of the base fields.
 */
using UnityEngine;

public class GunItem : Item
{
	public Gun gun;

	public override void EquipItem(Creature creature) {
		base.EquipItem(creature);

        // remove any practice cooldowns
        for (int i = creature.cooldowns.Count - 1; i >= 0; i--) { 
            creature.RemoveCooldown(i);
        }

		CreatureGun cGun = creature.creatureGun;
		if (cGun != null) {
			cGun.EquipGun(this, true, false);
		}
	}

	protected override void GetAirconsoleData() {
		_airConsoleData = gun.GetAirconsoleData();
	}
}
