/*
 * Debug input: keys 1 to 4 each equip one item assigned in the inspector (stat point, revive, gun
 * or ability) on the first player's Creature. This calls EquipItem directly, so the item cache
 * selection flow is skipped.
 */
using UnityEngine;

// debug script for adding items to the players inventory :D
public class ItemTesterDeleteMe : MonoBehaviour
{
	public StatPointItem statPointItem;
	public ReviveItem reviveItem;
	public GunItem gunItem;
	public AbilityItem abilityItem;

	void Update()
	{
        if (Input.GetKeyDown(KeyCode.Alpha1)) {	// stat point
			statPointItem.EquipItem(GameSession.instance.players[0].GetComponent<Creature>());
		}
        if (Input.GetKeyDown(KeyCode.Alpha2)) {	// revive
			reviveItem.EquipItem(GameSession.instance.players[0].GetComponent<Creature>());
		}
        if (Input.GetKeyDown(KeyCode.Alpha3)) {	// gun
			gunItem.EquipItem(GameSession.instance.players[0].GetComponent<Creature>());
		}
        if (Input.GetKeyDown(KeyCode.Alpha4)) {	// ability
			abilityItem.EquipItem(GameSession.instance.players[0].GetComponent<Creature>());
		}
	}
}
