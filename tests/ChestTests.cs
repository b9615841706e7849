using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests
{
	// Player 1 steps next to a chest; the item prompt lists the items with names and descriptions,
	// the player picks the gun on the debug item button and confirms: the gun is equipped and the walk ends.
	[Fact]
	public void SteppingNextToAChestOpensTheItemPrompt()
	{
		Play.Start(1);
		Creature player = Play.P(0);
		ItemCache chest = ChestSpawner.instance.chests[0];
		System.Func<Tile, bool> free = t => t.type == TileType.Flat && !t.isProp && t.occupier == null;
		// The target tile must be free and must have a free cardinal neighbour for the player to
		// start from.
		Tile to = chest.neighborTiles.First(t => free(t) && t.cardinalConnections.Any(c => free(c.connectedTile)));
		TileConnection from = to.cardinalConnections.First(c => free(c.connectedTile));
		player.TeleportTo(from.connectedTile);
		// XOR 1 is used as the opposite of from.direction, so the move goes back onto the target
		// tile. This holds only if Direction keeps opposites paired at 2n and 2n+1.
		Play.Move((Direction)((int)from.direction ^ 1));

		Assert.True(ItemCacheManager.instance.itemPromptOpen && chest.opened);
		Assert.Equal(1, ChestSpawner.instance.chestsOpened);
		List<DebugItemUI> boxes = Play.Ui.playerItemSelectors[0].itemUIs;
		Assert.Equal(chest.items.Select(Play.Ui.ItemToName), boxes.Take(chest.items.Count).Select(b => b.nameText.text));
		Assert.All(boxes.Take(chest.items.Count), b => Assert.NotEmpty(b.descriptionText.text));
		GunItem gun = chest.items.OfType<GunItem>().First();
		Play.Ui.SelectItem(boxes[chest.items.IndexOf(gun)]);
		ItemCacheManager.instance.ConfirmItems();
		GameHarness.RunUntil(() => !player.isMoving);

		Assert.False(Play.Ui.itemDoneButton.activeSelf);
		Assert.Same(gun, player.creatureGun.currentGunItem);
		Assert.Same(to, player.currentTile);
		Assert.Equal(1, player.actionsLeft);
		Assert.Empty(GameHarness.Errors());
	}

	// One item per player: a new pick frees the old one, a taken item cannot be picked. Confirm equips each
	// pick (gun with its buffs, ability item, battery, revive, stat point) and nothing else; each opening counts.
	[Fact]
	public void ItemPicksAreOnePerPlayerAndConfirmEquipsThem()
	{
		Play.Start(3);
		Creature p0 = Play.P(0), p1 = Play.P(1), p2 = Play.P(2);
		ItemCacheManager cache = ItemCacheManager.instance;
		ItemCache chest = ChestSpawner.instance.chests[0];
		System.Func<Item.ItemType, Item> make = type => Object.Instantiate(chest.itemPrefabs.First(i => i.type == type), Vector3.zero, Quaternion.identity);
		GunItem gun = Object.Instantiate(chest.gunItemPrefab, Vector3.zero, Quaternion.identity);
		gun.gun.GenerateGun(2, Gun.GunType.Shotgun);
		// buffs is indexed by StatType, so it needs one slot per stat; the Range buff of 2 is
		// checked after confirming.
		gun.gun.buffs = new int[Stat.NUM_STATS];
		gun.gun.buffs[(int)StatType.Range] = 2;
		Item grenade = make(Item.ItemType.Grenade);
		chest.items = new List<Item> { gun, grenade, make(Item.ItemType.Battery), make(Item.ItemType.Revive) };
		int range = p1.GetStatValue(StatType.Range, true), batteries = p0.currentBatteries;

		cache.OpenItemCache(chest);
		// SelectItem(item, player). Player 0 moves from item 0 to item 2, which frees item 0.
		// Player 1's pick of item 2 is refused because player 0 holds it.
		cache.SelectItem(0, 0);
		cache.SelectItem(2, 0);
		cache.SelectItem(2, 1);
		Assert.Equal(new[] { -1, -1, 0, -1 }, cache.itemOwnerIndices);
		cache.SelectItem(0, 1);
		cache.SelectItem(1, 2);
		// The revive (item 3) stays unpicked, so no player's revives change.
		cache.ConfirmItems();

		Assert.Same(gun, p1.creatureGun.currentGunItem);
		Assert.Equal(range + 2, p1.GetStatValue(StatType.Range, true));
		Assert.Equal(gun.gun.gunColor, p1.damageColor);
		Assert.Same(grenade, p2.creatureItem.item);
		Assert.Equal(batteries + 1, p0.currentBatteries);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { p0, p1, p2 }.Select(p => p.GetComponent<Player>().revives));

		chest.items = new List<Item> { make(Item.ItemType.StatPoint), make(Item.ItemType.Revive) };
		cache.OpenItemCache(chest);
		cache.SelectItem(0, 2);
		cache.SelectItem(1, 0);
		cache.ConfirmItems();
		Assert.Equal(1, p2.GetComponent<Player>().statPoints);
		Assert.Equal(1, p0.GetComponent<Player>().revives);
		Assert.Equal(2, ChestSpawner.instance.chestsOpened);
		Assert.False(cache.itemPromptOpen);
	}
}
