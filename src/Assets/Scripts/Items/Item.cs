/*
 * Base pickup type: equipping raises the creature's equip-item event, and each subclass adds its
 * own effect after calling the base. The AirConsole data is built the first time airConsoleData is
 * read, then cached in _airConsoleData.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
	public enum ItemType
	{
		Pistol,
		Sniper,
		Shotgun,
		GrenadeLauncher,
		StatPoint,
		Battery,
		Revive,
		Mine,
		FreezeRay,
		UtilityBelt,
        Cloak,
        Grenade
	}

	public string itemName;
	public string itemID;	// to be used if items with specific effects are added
	public string itemDescription;
	public Sprite icon;
	public ItemType type;		// which item type

	// for airconsole use
	protected string[] _airConsoleData;
	public string[] airConsoleData {
		get {
			if (_airConsoleData == null) {
				GetAirconsoleData();
			}

			return _airConsoleData;
		}
	}

	public virtual void EquipItem(Creature creature) {
		creature.RaiseEquipItem(this);
	}

	protected virtual void GetAirconsoleData() {
		_airConsoleData = new string[3];
		// Index 0 holds the enum's integer value as text; for example, Battery gives "5".
		_airConsoleData[0] = ((int)type).ToString();
		_airConsoleData[1] = itemName;
		_airConsoleData[2] = itemDescription;
	}
}
