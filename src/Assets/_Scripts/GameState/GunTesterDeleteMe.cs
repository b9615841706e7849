/*
 * Test helper that, on Start, generates every gun item at level 4 with a random type index from 0
 * to 3 (the integer Random.Range maximum is exclusive). Number keys 1 to 5 then equip guns[0] to
 * guns[4] on player 0's creature.
 */
using UnityEngine;

public class GunTesterDeleteMe : MonoBehaviour 
{
	// fields
	public GunItem[] guns;

	private void Start()
	{
		for (int g = 0; g < guns.Length; g++)
		{
			guns[g].gun.GenerateGun(4, (Gun.GunType)Random.Range(0, 4));
		}
	}
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			GameSession.instance.players[0].creature.creatureGun.EquipGun(guns[0], true, false);
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			GameSession.instance.players[0].creature.creatureGun.EquipGun(guns[1], true, false);
		}
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			GameSession.instance.players[0].creature.creatureGun.EquipGun(guns[2], true, false);
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			GameSession.instance.players[0].creature.creatureGun.EquipGun(guns[3], true, false);
		}
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			GameSession.instance.players[0].creature.creatureGun.EquipGun(guns[4], true, false);
		}
	}
}
