using System.Linq;
using UnityEngine;
using Xunit;

public class FloorTests
{
	// Player 1 steps onto the exit with no enemy alerted: post-match stats and player of the round,
	// a stat point to spend in the upgrade window, then the next floor with the upgraded player carried over.
	[Fact]
	public void SteppingOnTheExitFinishesTheFloor()
	{
		Play.Start(1);
		Creature player = Play.P(0);
		// ExitStep teleports the player next to an exit and returns the single step onto it.
		Play.Move(ExitStep(player));
		GameHarness.Wait(4f);

		Assert.False(GameSession.instance.sessionActive);
		Assert.Equal("FLOOR 1 COMPLETED", PostMatchManager.instance.postMatchElements[0].value.text);
		Assert.Equal("PLAYER 0", PostMatchManager.instance.playerOfRoundName.text);
		Assert.True(Play.Ui.upgradeWindows[0].activeSelf);
		// Finishing the floor gives one stat point.
		Assert.Equal(1, player.GetComponent<Player>().statPoints);
		// A stat button name is the stat plus "_" plus the player index.
		Play.Ui.UpgradeStat("HP_0");
		Assert.Equal("Points Left: 0", Play.Ui.statPointTexts[0].text);
		Play.Ui.ConfirmStats(0);
		Play.NextFloor();

		Assert.Equal(1, GameSession.instance.level);
		Assert.Same(player, Play.P(0));
		Assert.Equal(11, player.stats[(int)StatType.HP].value);
		Assert.Equal(player.GetMaxHealthValue(), player.health);
		Assert.Same(GameSession.instance.GetStartingTile(0), player.currentTile);
		Assert.Equal("FLOOR 2", GameSession.instance.boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>().floorText.text);
		Assert.False(Play.Ui.upgradeWindows[0].activeSelf);
		Assert.Empty(GameHarness.Errors());
	}

	// While a living enemy is alerted the exit only shows a warning; once it is dead the exit works.
	// Upgrades stop at the points a player has; unspent points are kept, reset upgrades are given back.
	[Fact]
	public void ExitBlockedWhileAlertedAndUpgradesLimitedByPoints()
	{
		Play.Start(1);
		Creature player = Play.P(0);
		Creature enemy = Play.Enemies[0];
		// A known player makes the enemy alerted, which blocks the exit.
		enemy.GetComponent<AI>().AddKnownPlayer(player);
		Direction step = ExitStep(player);
		Tile before = player.currentTile;
		Play.Move(step);
		Assert.True(GameSession.instance.sessionActive);
		Assert.Equal("CANNOT LEAVE, ENEMIES ARE ALERTED TO YOUR PRESENCE!", PlayerQueueManager.instance.infoText.text);

		Play.Hit(enemy, 100000, player);
		// The player goes back to the tile before the exit so the same step can be taken again.
		player.TeleportTo(before);
		Play.Move(step);
		GameHarness.Wait(2f);
		Assert.False(GameSession.instance.sessionActive);

		Player points = player.GetComponent<Player>();
		points.statPoints = 2;
		DebugUIManager ui = Play.Ui;
		Assert.True(ui.UpgradePlayer(0, StatType.Range));
		Assert.True(ui.UpgradePlayer(0, StatType.Speed));
		// Range and Speed used both points, so a third upgrade is refused.
		Assert.False(ui.UpgradePlayer(0, StatType.GunPower));
		ui.ResetStats(0);
		// Resetting returns both points, since nothing was confirmed yet.
		Assert.Equal(2, ui.GetAvailableStatPoints(0));
		ui.UpgradeStat("GunPower_0");
		ui.ConfirmStats(0);
		Assert.Equal(3, player.stats[(int)StatType.GunPower].value);
		Assert.Equal(1, points.statPoints);
		Assert.Equal(1, player.numStatsIncreased);
	}

	// Puts the player next to an exit tile; gives the d-pad step onto it
	static Direction ExitStep(Creature player)
	{
		Board board = GameSession.instance.currentBoard;
		// This picks an unobstructed exit tile with a free, flat, non-exit neighbour.
		TileConnection from = board.teleporterTiles.Where(t => !t.isProp).SelectMany(t => t.cardinalConnections)
			.First(c => c.connectedTile.type == TileType.Flat && !c.connectedTile.isProp && c.connectedTile.occupier == null && !board.teleporterTiles.Contains(c.connectedTile));
		player.TeleportTo(from.connectedTile);
		// The connection points from the exit to the neighbour. XOR 1 gives the opposite
		// direction, because N/S and E/W are the pairs 0/1 and 2/3.
		return (Direction)((int)from.direction ^ 1);
	}
}
