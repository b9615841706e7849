/*
 * A chest that fills itself with numberOfItems items, each a freshly generated gun or a random
 * other item prefab, all parented under the chest. SetNeighborTiles copies the tiles linked from
 * currentTile's connections, so currentTile must be set first. OpenChest marks the chest opened
 * and adds one to ChestSpawner's count of opened chests.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemCache : MonoBehaviour
{
	public Tile currentTile;
	public List<Tile> neighborTiles;
	public List<Item> items;
	public bool opened;

	public GunItem gunItemPrefab;
	public List<Item> itemPrefabs;		// every other kind of item a chest can hold
	public int numberOfItems = 4;
	public float gunChance = 0.5f;

	public void PickItems() {
		items = new List<Item>();
		for (int i = 0; i < numberOfItems; i++) {
			Item item;
			// Each slot rolls on its own: with gunChance 0.5, about half of the four items are
			// guns.
			if (Random.value < gunChance) {
				GunItem gunItem = Instantiate(gunItemPrefab, transform.position, Quaternion.identity);
				// Integer Random.Range excludes its upper bound, so it picks one of four gun
				// types, 0 to 3. The same number is reused as the item's type.
				Gun.GunType gunType = (Gun.GunType)Random.Range(0, 4);
				gunItem.gun.GenerateGun(GameSession.instance.level, gunType);
				gunItem.type = (Item.ItemType)gunType;
				item = gunItem;
			} else {
				// The item prefab list must not be empty, or the index range is empty and the
				// lookup fails.
				item = Instantiate(itemPrefabs[Random.Range(0, itemPrefabs.Count)], transform.position, Quaternion.identity);
			}
			item.transform.parent = transform;
			items.Add(item);
		}
	}

	public void SetNeighborTiles() {
		neighborTiles = new List<Tile>();
		for (int i = 0; i < currentTile.connections.Count; i++) {
			neighborTiles.Add(currentTile.connections[i].connectedTile);
		}
	}

	public void OpenChest() {
		opened = true;
		ChestSpawner.instance.chestsOpened++;
	}
}
