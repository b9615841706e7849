/*
 * Exercises abilities end to end in a live game: aiming and firing through the debug UI, the tile
 * shapes abilities return, the rules for activating them, damage and healing maths, chained barrel
 * blasts, and gun generation. Each test starts a game through GameHarness and takes its creatures
 * from GameSession. It drives them either by pressing DebugUIManager buttons or by calling
 * abilities and effects directly. The Act helper presses ability, optional direction and confirm,
 * then runs frames until the creature stops acting, so each assert after it sees a finished
 * action. Damage is observed by adding a list's Add to a creature's DamageTaken event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests
{
	/// <summary>
	/// Looks abilities up in the running game's AbilityManager, so a game must already be started.
	/// </summary>
	static Ability Get(string id) { return AbilityManager.instance.GetAbilityByID(id); }

	// the hit tiles as "x,y" (with "*splash" when not 1), sorted
	static string Shape(List<AffectedTileHit> hits)
	{
		// Sorting ordinally gives one fixed string per set of hits. For example, a shotgun side
		// tile at 4,7 with ratio 0.6 prints as "4,7*0.6", while full-strength tiles print bare.
		return string.Join(" ", hits.Select(h => h.tile.position.x + "," + h.tile.position.y
			+ (h.affectedTilePosition.splashRatio != 1f ? "*" + h.affectedTilePosition.splashRatio : "")).OrderBy(s => s, System.StringComparer.Ordinal));
	}

	static AbilityItem Equip(Creature creature, string itemName)
	{
		// Takes the first prefab with that name from the list kept on the chest prefab's ItemCache
		// and equips a new copy, so each call hands over a fresh item. A name with no match makes
		// First throw.
		Item prefab = GameSession.instance.chestSpawner.chestPrefab.GetComponent<ItemCache>().itemPrefabs.First(i => i.itemName == itemName);
		AbilityItem item = (AbilityItem)Object.Instantiate(prefab);
		item.EquipItem(creature);
		return item;
	}

	static void Act(Creature creature, string abilityID, int direction = -1)
	{
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		ui.PressAbility(abilityID);
		// A negative direction skips the DPad press, for abilities that need no aim.
		if (direction >= 0) ui.PressDPad(direction);
		ui.PressConfirm();
		// Waits at most 5 seconds for the action to finish.
		GameHarness.RunUntil(() => !creature.isActing, 5f);
	}

	[Fact]
	public void AimedShotsHighlightTheirLineDamageWithTheColourBonusAndKillWhileItemsAndBuffsSpendTheirCosts()
	{
		// The 4.5 second wait covers the starting elevator's rise, which BoardTests shows takes
		// that long, before any input.
		GameHarness.StartGame(2);
		GameHarness.Wait(4.5f);
		GameSession session = GameSession.instance;
		Board board = session.currentBoard;
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Creature enemy = session.GetCreatureTeam("Enemies")[0];
		// Puts the enemy three tiles north of player one, the pistol line's length in the shapes
		// test. It also gives the enemy the player's damage colour so the colour bonus applies.
		enemy.TeleportTo(board[p1.currentTile.position.x, p1.currentTile.position.y + 3]);
		enemy.color = p1.damageColor;
		List<DamageData> hits = new List<DamageData>();
		enemy.DamageTaken += hits.Add;

		GameHarness.Live<DebugUIManager>().PressAbility("GunAbility");
		GameHarness.Live<DebugUIManager>().PressDPad((int)Direction.North);
		// Aiming alone outlines the three tiles of the line. Confirming fires and clears them, as
		// checked after.
		Assert.Equal(3, TileOutlineManager.instance.tileOutlines.Count);
		int health = enemy.health;
		GameHarness.Live<DebugUIManager>().PressConfirm();
		GameHarness.RunUntil(() => !p1.isActing, 5f);
		// Expected damage is the pistol's base 35 times COLOR_DAMAGE times the stat multiplier,
		// times 1.5 on a crit, then rounded. The event, the enemy's health loss and the shooter's
		// totalDamageDone must all agree on that amount.
		float expected = 35f * DamageEffect.COLOR_DAMAGE * ((DamageAbility)Get("PistolAbility")).CalculateStatMultiplier(p1) * (hits[0].crit ? 1.5f : 1f);
		Assert.Equal(Mathf.RoundToInt(expected), hits[0].amount);
		Assert.Equal(health - hits[0].amount, enemy.health);
		Assert.Equal(hits[0].amount, p1.totalDamageDone);
		Assert.Empty(TileOutlineManager.instance.tileOutlines);
		Assert.Equal(1, p1.actionsLeft);

		// At 1 health the second shot kills: the kill is counted and the tile is freed. That shot
		// is player one's last action, so the turn then belongs to player two.
		enemy.health = 1;
		Act(p1, "GunAbility", (int)Direction.North);
		Assert.True(enemy.dead);
		Assert.Equal(1, p1.kills);
		Assert.Null(enemy.currentTile.occupier);

		// the second player: a battery buff that cools down, then a utility belt and a cloak from items
		Assert.Same(p2, session.turnCreature);
		int batteries = p2.currentBatteries, gunPower = p2.GetStatValue(StatType.GunPower, true);
		Act(p2, "AttackBuffAbility");
		// The buff costs one battery and raises GunPower by one, then starts cooling down.
		Assert.Equal(batteries - 1, p2.currentBatteries);
		Assert.Equal(gunPower + 1, p2.GetStatValue(StatType.GunPower, true));
		Assert.True(p2.IsCoolingDown(Get("AttackBuffAbility")));
		Equip(p2, "Utility Belt");
		Act(p2, "ItemAbility");
		// After the belt is used, its slot is empty and two actions remain. Using the cloak then
		// cloaks the creature and leaves one.
		Assert.Equal(2, p2.actionsLeft);
		Assert.Null(p2.creatureItem.item);
		Equip(p2, "Cloak");
		Act(p2, "ItemAbility");
		Assert.True(p2.cloaked);
		Assert.Equal(1, p2.actionsLeft);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void AbilityShapesFollowTheirAimStopAtCreaturesAndWallsPierceSpreadAndSplash()
	{
		// An open arena replaces the board so shapes depend only on what the test places there.
		// Every aim starts from 5,5.
		GameHarness.StartGame(1);
		Board arena = GameHarness.OpenArena(9);
		Creature enemy = GameSession.instance.GetCreatureTeam("Enemies")[0];
		Ability pistol = Get("PistolAbility"), sniper = Get("SniperAbility"), shotgun = Get("ShotgunAbility"), launcher = Get("GrenadeLauncherAbility");
		Vector2Int at = new Vector2Int(5, 5);

		// Pistol lines start beside the origin and run for the given range. Diagonals step both
		// axes, so SouthEast from 5,5 gives 6,4 and 7,3. Direction.None gives no tiles, and range
		// 9 still ends at 5,9.
		Assert.Equal("5,6 5,7 5,8", Shape(pistol.GetAffectedTiles(at, Direction.North, 3)));
		Assert.Equal("6,5 7,5", Shape(pistol.GetAffectedTiles(at, Direction.East, 2)));
		Assert.Equal("6,6 7,7", Shape(pistol.GetAffectedTiles(at, Direction.NorthEast, 2)));
		Assert.Equal("6,4 7,3", Shape(pistol.GetAffectedTiles(at, Direction.SouthEast, 2)));
		Assert.Equal("3,3 4,4", Shape(pistol.GetAffectedTiles(at, Direction.SouthWest, 2)));
		Assert.Equal("3,7 4,6", Shape(pistol.GetAffectedTiles(at, Direction.NorthWest, 2)));
		Assert.Empty(pistol.GetAffectedTiles(at, Direction.None, 3));
		Assert.Equal("5,6 5,7 5,8 5,9", Shape(pistol.GetAffectedTiles(at, Direction.North, 9)));

		// A live creature at 5,7 stops the pistol on its tile. The sniper goes through it to 5,9
		// even with range 2. Once dead, the creature blocks nothing.
		enemy.TeleportTo(arena[5, 7]);
		Assert.Equal("5,6 5,7", Shape(pistol.GetAffectedTiles(at, Direction.North, 3)));
		Assert.Equal("5,6 5,7 5,8 5,9", Shape(sniper.GetAffectedTiles(at, Direction.North, 2)));
		enemy.dead = true;
		Assert.Equal("5,6 5,7 5,8", Shape(pistol.GetAffectedTiles(at, Direction.North, 3)));
		// An Item tile at 5,7 blocks without being hit, and so does the wall of an undiscovered
		// room. Against that wall, the shotgun's centre column stops at 5,6, but its side tiles at
		// 4,7 and 6,7 are still hit at 0.6.
		arena[5, 7].type = TileType.Item;
		Assert.Equal("5,6", Shape(pistol.GetAffectedTiles(at, Direction.North, 3)));
		arena[5, 7].sourceRoom = new Room(new Vector2Int(5, 7), new Vector2Int(9, 9));   // a wall of a room not yet discovered
		arena[5, 7].type = TileType.Wall;
		Assert.Equal("5,6", Shape(pistol.GetAffectedTiles(at, Direction.North, 3)));
		Assert.Equal("4,6*0.6 4,7*0.6 5,6 6,6*0.6 6,7*0.6", Shape(shotgun.GetAffectedTiles(at, Direction.North, 5)));
		// Giving the tile back its room and floor reopens the column: the shotgun covers two rows
		// of three, with the side columns at 0.6. Aimed diagonally, the full tiles lie on the
		// diagonal and the four beside them get 0.6.
		arena[5, 7].sourceRoom = arena[5, 6].sourceRoom;
		arena[5, 7].type = TileType.Flat;

		Assert.Equal("4,6*0.6 4,7*0.6 5,6 5,7 6,6*0.6 6,7*0.6", Shape(shotgun.GetAffectedTiles(at, Direction.North, 5)));
		Assert.Equal("4,3*0.6 4,4*0.6 5,3 5,4 6,3*0.6 6,4*0.6", Shape(shotgun.GetAffectedTiles(at, Direction.South, 5)));
		Assert.Equal("5,6*0.6 6,5*0.6 6,6 6,7*0.6 7,6*0.6 7,7", Shape(shotgun.GetAffectedTiles(at, Direction.NorthEast, 5)));
		enemy.dead = false;
		// An enemy on 5,6 is hit but stops the centre column there, so 5,7 drops out.
		enemy.TeleportTo(arena[5, 6]);
		Assert.Equal("4,6*0.6 4,7*0.6 5,6 6,6*0.6 6,7*0.6", Shape(shotgun.GetAffectedTiles(at, Direction.North, 5)));

		// The launcher hits its target at full strength and the four cardinal neighbours at 0.5.
		// At 1,1 only 1,2 and 2,1 remain beside it, so 0,1 and 1,0 are not hit.
		Assert.Equal("2,3*0.5 3,2*0.5 3,3 3,4*0.5 4,3*0.5", Shape(launcher.GetAffectedTiles(new Vector2Int(3, 3), Direction.None, 5)));
		Assert.Equal("1,1 1,2*0.5 2,1*0.5", Shape(launcher.GetAffectedTiles(new Vector2Int(1, 1), Direction.Center, 5)));
	}

	[Fact]
	public void AbilitiesNeedNoCooldownEnoughBatteriesAndAnUnfrozenCreature()
	{
		GameHarness.StartGame(2);
		GameSession session = GameSession.instance;
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		Creature p1 = session.players[0].creature;
		Ability buff = Get("AttackBuffAbility"), pistol = Get("PistolAbility"), freezeRay = Get("FreezeRayAbility");

		// Null never activates. With no batteries the buff is refused but the pistol is not, and
		// one battery is enough for the buff.
		Assert.False(p1.CanActivateAbility(null));
		p1.currentBatteries = 0;
		Assert.False(p1.CanActivateAbility(buff));
		Assert.True(p1.CanActivateAbility(pistol));
		p1.currentBatteries = 1;
		Assert.True(p1.CanActivateAbility(buff));

		// canAttack gates only the gun and canUseItems gates the freeze ray. Freezing blocks even
		// the buff until Unfreeze.
		p1.canAttack = false;
		Assert.False(p1.CanActivateAbility(pistol));
		Assert.True(p1.CanActivateAbility(buff) && p1.CanActivateAbility(freezeRay));
		p1.canUseItems = false;
		Assert.False(p1.CanActivateAbility(freezeRay));
		p1.Freeze();
		Assert.False(p1.CanActivateAbility(buff));
		p1.Unfreeze();
		Assert.True(p1.CanActivateAbility(buff) && p1.CanActivateAbility(pistol) && p1.CanActivateAbility(freezeRay));

		// the buff cools down for two of its user's actions after the one it was used in
		Act(p1, "AttackBuffAbility");
		p1.currentBatteries = 5;
		// Batteries are refilled so only the cooldown can refuse the buff. Pressing it then leaves
		// the action state at None.
		Assert.False(p1.CanActivateAbility(buff));
		ui.PressAbility("AttackBuffAbility");
		Assert.Equal(PlayerActionManager.ActionState.None, PlayerActionManager.instance.currentActionState);
		// This skip counts as one of player one's actions. The loop's two skips bring the turn
		// back to player one, as the next assert checks, with the buff still cooling. The skip
		// after that is the second action, after which the buff is usable again.
		ui.PressSkip();
		for (int i = 0; i < 2; i++) ui.PressSkip();
		Assert.Same(p1, session.turnCreature);
		Assert.True(p1.IsCoolingDown(buff));
		ui.PressSkip();
		Assert.True(p1.CanActivateAbility(buff));

		// a freeze ray (equipped over a cloak, which goes) freezes the first creature in its line
		Creature enemy = session.GetCreatureTeam("Enemies")[0], other = session.GetCreatureTeam("Enemies")[1];
		enemy.TeleportTo(session.currentBoard[p1.currentTile.position.x, p1.currentTile.position.y + 2]);
		// Equipping the freeze ray replaces the cloak, whose object is gone a frame later. The ==
		// null check uses Unity's object comparison, which is true for destroyed objects.
		GameObject cloak = Equip(p1, "Cloak").gameObject;
		Equip(p1, "Freeze Ray");
		GameHarness.Frames(1);
		Assert.True(cloak == null);
		Act(p1, "ItemAbility", (int)Direction.North);
		// The frozen enemy loses movement, attacks and abilities, so even the pistol is refused,
		// and the ray item is used up.
		Assert.False(enemy.canMove || enemy.canAttack || enemy.canUseAbilities);
		Assert.False(enemy.CanActivateAbility(pistol));
		Assert.Null(p1.creatureItem.item);

		// two creatures thawing at once both melt their ice away
		other.AddEffect(EffectManager.instance.GetEffectByID("FreezeEffect"), p1);
		// Both effects' particle objects are kept before the effects are removed in the same
		// frame, and 1.5 seconds later both must be destroyed.
		GameObject[] ice = { enemy.activeEffects[0].persistentParticles, other.activeEffects[0].persistentParticles };
		enemy.RemoveAllActiveEffects();
		other.RemoveAllActiveEffects();
		GameHarness.Wait(1.5f);
		Assert.True(ice[0] == null && ice[1] == null);
	}

	[Fact]
	public void DamageGetsColourBonusAndCritsHealsStopAtFullHealthAndDeathsCountKills()
	{
		GameHarness.StartGame(2);
		GameSession session = GameSession.instance;
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Creature enemy = session.GetCreatureTeam("Enemies")[0], other = session.GetCreatureTeam("Enemies")[1];
		Effect pistolHit = EffectManager.instance.GetEffectByID("PistolDamageEffect"), heal = EffectManager.instance.GetEffectByID("HealEffect");
		List<DamageData> hits = new List<DamageData>();
		enemy.DamageTaken += hits.Add;

		// A fixed seed makes the crits repeatable while still giving both kinds. The 80 hits
		// alternate Red and Blue targets with Red damage, so the even hits get COLOR_DAMAGE.
		Random.InitState(5);
		for (int i = 0; i < 80; i++)
		{
			enemy.color = i % 2 == 0 ? CreatureColor.Red : CreatureColor.Blue;
			// Resetting health before each hit keeps the enemy alive through all 80.
			enemy.health = 10000;
			enemy.AddEffect(pistolHit, p1, CreatureColor.Red, 2f);
		}
		for (int i = 0; i < hits.Count; i++)
			Assert.Equal(Mathf.RoundToInt(35f * (i % 2 == 0 ? DamageEffect.COLOR_DAMAGE : 1f) * 2f * (hits[i].crit ? 1.5f : 1f)), hits[i].amount);
		Assert.Equal(80, hits.Count);
		Assert.Contains(hits, h => h.crit);
		Assert.Contains(hits, h => !h.crit);

		int max = enemy.GetMaxHealthValue();
		enemy.health = max - 50;
		enemy.AddEffect(heal, other, CreatureColor.None, 30f);
		// Heals also raise DamageTaken, with a negative amount: hits[80] lifts health from max
		// minus 50. The second heal, hits[81], stops at max, and the healer's totalHealed adds
		// both amounts negated.
		Assert.True(hits[80].amount < 0);
		Assert.Equal(max - 50 - hits[80].amount, enemy.health);
		enemy.AddEffect(heal, other, CreatureColor.None, 30f);
		Assert.Equal(max, enemy.health);
		Assert.Equal(-hits[80].amount - hits[81].amount, other.totalHealed);

		enemy.health = 5;
		Tile tile = enemy.currentTile;
		// At 5 health the first hit kills. The second hit on the dead enemy raises no event, so
		// the count is 80 hits plus 2 heals plus 1, which is 83.
		enemy.AddEffect(pistolHit, p1, CreatureColor.Red, 1f);
		enemy.AddEffect(pistolHit, p1, CreatureColor.Red, 1f);
		Assert.True(enemy.dead);
		Assert.Equal(0, enemy.health);
		Assert.Equal(83, hits.Count);
		Assert.Equal(1, p1.kills);
		Assert.Equal(1, enemy.deaths);
		Assert.Null(tile.occupier);

		// a player killed by an enemy keeps its tile (to be revived) and gives no kill; the game goes on
		p2.health = 5;
		// The melee effect comes from the enemy other, carrying that enemy's own colour.
		p2.AddEffect(EffectManager.instance.GetEffectByID("EnemyMeleeEffect"), other, other.color, 1f);
		Assert.True(p2.dead);
		Assert.Equal(0, other.kills);
		Assert.Same(p2, p2.currentTile.occupier);
		Assert.False(session.gameOver);
	}

	[Fact]
	public void AShotBarrelSetsOffItsNeighbourAndTheBlastsHurtEveryoneAround()
	{
		GameHarness.StartGame(2);
		GameSession session = GameSession.instance;
		Board arena = GameHarness.OpenArena(9);
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Creature enemy = session.GetCreatureTeam("Enemies")[0];
		// Takes the first floor prop prefab that has an ExplosiveBarrel. It places two copies on
		// the diagonal neighbours 3,5 and 4,6, marking each tile as a prop Item tile.
		GameObject barrel = session.propSpawner.floorPropPrefabGroups.SelectMany(g => g.propPrefabs).Select(p => p.prefab).First(p => p.GetComponent<ExplosiveBarrel>() != null);
		foreach (Tile tile in new[] { arena[3, 5], arena[4, 6] })
		{
			Object.Instantiate(barrel, tile.GetWorldPosition(), Quaternion.identity);
			tile.type = TileType.Item;
			tile.isProp = true;
		}
		GameHarness.Frames(1);
		// Player one at 1,5 fires east into the barrel at 3,5. Player two at 2,4 stands next to
		// that barrel, and the enemy at 5,7 next to the other.
		p1.TeleportTo(arena[1, 5]);
		p2.TeleportTo(arena[2, 4]);
		enemy.TeleportTo(arena[5, 7]);
		int p1Health = p1.health, p2Health = p2.health, enemyHealth = enemy.health;

		Act(p1, "GunAbility", (int)Direction.East);
		GameHarness.Wait(1f);
		// A second later no barrel is left with x below 10, which covers the arena, and both tiles
		// are plain floor again. Both bystanders are hurt, the shooter is not, and all blast
		// damage is counted as the shooter's.
		Assert.DoesNotContain(ExplosiveBarrelManager.instance.barrels.Keys, k => k.x < 10);
		Assert.True(arena[3, 5].type == TileType.Flat && !arena[3, 5].isProp && arena[4, 6].type == TileType.Flat && !arena[4, 6].isProp);
		Assert.True(p2.health < p2Health && enemy.health < enemyHealth);
		Assert.Equal(p1Health, p1.health);
		Assert.Equal(p2Health - p2.health + enemyHealth - enemy.health, p1.totalDamageDone);
	}

	[Fact]
	public void BlankGunsFollowTheirTypeAndGeneratedGunsStayWithinTheirLevelsRanges()
	{
		GameHarness.StartGame(1);
		Gun gun = new GameObject("Gun").AddComponent<Gun>();
		string[] names = { "Pistol", "Sniper", "Shotgun", "Grenade Launcher" };
		// Base and level-4 damage per GunType, in the order Pistol, Sniper, Shotgun, Grenade
		// Launcher.
		int[] damage = { 35, 25, 30, 30 }, topDamage = { 70, 55, 65, 65 };
		for (int type = 0; type < 4; type++)
		{
			gun.SetBlankGun((Gun.GunType)type);
			Assert.Equal(names[type], gun.gunName);
			Assert.Equal(((Gun.GunType)type).ToString() + "Ability", gun.abilityID);
			Assert.Equal(damage[type], gun.damage);
			Assert.Equal(1f, gun.damageMultiplier);
			// The gun's colour is the CreatureColor with the same index as its type. Only the
			// Grenade Launcher has a cooldown, of 1.
			Assert.Equal((CreatureColor)type, gun.gunColor);
			Assert.Equal(type == 3 ? 1 : 0, gun.cooldown);
			Assert.Equal(new int[Stat.NUM_STATS], gun.buffs);
			gun.SetBlankGun((Gun.GunType)type, 4);
			Assert.Equal(topDamage[type], gun.damage);
			Assert.True(gun.damageMultiplier >= 2f);
		}

		// Because 4 and 5 share no factor, i % 4 and i % 5 cover all 20 type-and-level pairs three
		// times in 60 iterations.
		Random.InitState(3);
		for (int i = 0; i < 60; i++)
		{
			int type = i % 4, level = i % 5;
			gun.GenerateGun(level, (Gun.GunType)type);
			float baseDamage = Map.map(level, 0, 4, damage[type], topDamage[type]);
			// Damage must stay between 0.7 and 1.5 times the base that Map.map gives for the
			// level, both bounds rounded.
			Assert.InRange(gun.damage, Mathf.RoundToInt(baseDamage * 0.7f), Mathf.RoundToInt(baseDamage * 1.5f));
			Assert.Equal(((Gun.GunType)type).ToString() + "Ability", gun.abilityID);
			Assert.Equal(type == 3 ? 1 : 0, gun.cooldown);
			Assert.Equal(Stat.NUM_STATS, gun.buffs.Length);
			// Only the first four stats may carry a buff, at most three of them, and their sum is
			// bounded by 1.75 times a level factor.
			Assert.True(gun.buffs.Skip(4).All(b => b == 0) && gun.buffs.Count(b => b > 0) <= 3);
			Assert.InRange(gun.buffs.Sum(), 0, Mathf.RoundToInt(Map.map(level, 0, 4, 0.9f, 1.5f) * 1.75f));
		}

		// an equipped gun gives its buffs and colour to the player
		Creature p1 = GameSession.instance.players[0].creature;
		GunItem item = new GameObject("GunItem").AddComponent<GunItem>();
		item.gun = item.gameObject.AddComponent<Gun>();
		// Regenerates until the sniper has a Range buff, so equipping it must visibly change
		// Range.
		do item.gun.GenerateGun(2, Gun.GunType.Sniper); while (item.gun.buffs[(int)StatType.Range] == 0);
		int range = p1.GetStatValue(StatType.Range, true);
		item.EquipItem(p1);
		Assert.Equal(range + item.gun.buffs[(int)StatType.Range], p1.GetStatValue(StatType.Range, true));
		Assert.Equal(item.gun.gunColor, p1.damageColor);
		Assert.Same(item, p1.creatureGun.currentGunItem);
	}
}
