using System.Linq;
using UnityEngine;
using Xunit;

public class DeathTests
{
	// A lone player killed by an enemy gets the revive button; reviving brings it back with full health
	// on its turn. With the revives used up the last death is game over: the game-over screen with the totals,
	// and the game-over button's ResetGame goes back to the menu with the player still signed in.
	[Fact]
	public void DeathReviveAndGameOver()
	{
		Play.Start(1);
		Creature player = Play.P(0);
		Player revives = player.GetComponent<Player>();
		// The player survives two revived deaths, so it starts with two revives; left is the count
		// expected after each revive.
		for (int left = 1; left >= 0; left--)
		{
			// The damage is far above any health here, so one hit kills.
			Play.Hit(player, 100000, Play.Enemies[0]);
			Assert.True(player.dead);
			Assert.True(Play.Ui.playerReviveButtons[0].activeSelf);
			Play.Ui.PressPlayerRevive(0);
			Assert.False(player.dead || GameSession.instance.gameOver);
			Assert.Equal(player.GetMaxHealthValue(), player.health);
			Assert.Equal(left, revives.revives);
			Assert.Same(player, GameSession.instance.turnCreature);
			Assert.False(Play.Ui.playerReviveButtons[0].activeSelf);
		}
		// Counted before game over, because the total is shown as opened/count with none opened.
		int chests = ChestSpawner.instance.chests.Count;
		Play.Hit(player, 100000, Play.Enemies[0]);
		// The wait lets the game-over screen appear.
		GameHarness.Wait(4f);

		Assert.True(GameSession.instance.gameOver);
		Assert.True(Play.Ui.gameOverText.activeSelf && Play.Ui.gameOverButton.activeSelf);
		Assert.False(Play.Ui.playerReviveButtons[0].activeSelf);
		PostMatchStatElement[] totals = PostMatchManager.instance.postMatchElements;
		Assert.Equal(new[] { "GAME OVER", "FLOORS COMPLETE", "TOTAL DAMAGE DEALT", "TOTAL ENEMIES KILLED", "TOTAL LOOT CHESTS" }, totals.Select(e => e.header.text));
		Assert.Equal(new[] { "0", "0/" + chests }, new[] { totals[1].value.text, totals[4].value.text });
		GameSession.instance.ResetGame();
		GameHarness.RunUntil(() => GameHarness.Live<MainMenuManager>() != null);
		Assert.NotNull(PlayerConnectionManager.instance.playerConnections[0]);
		Assert.Empty(GameHarness.Errors());
	}

	// Two players have one revive each. A dropped player (permadeath) gets no revive button, no turn and no say
	// in game over, and is gone on the next floor. With all down but revives left, the turns go to the dead
	// players with revives; game over comes only when no player is alive and none has a revive.
	[Fact]
	public void GameOverOnlyWhenNobodyIsLeftToReviveAndPermadeath()
	{
		Play.Start(2);
		Creature p0 = Play.P(0), p1 = Play.P(1);
		Creature enemy = Play.Enemies[0];
		Assert.Equal(new[] { 1, 1 }, new[] { p0, p1 }.Select(p => p.GetComponent<Player>().revives));
		Assert.All(new[] { p0, p1 }, p => Assert.Equal(p.maxBatteries + p.GetStatValue(StatType.AbilityPower), p.currentBatteries));

		// Zero damage from itself; the true flag is the permadeath drop, which gets no revive
		// button.
		p1.Die(new DamageData(0, null, p1, p1.color, false), true);
		Assert.False(Play.Ui.playerReviveButtons[1].activeSelf);
		Play.Hit(p0, 100000, enemy);
		Assert.False(GameSession.instance.gameOver);
		Assert.True(GameSession.instance.NoPlayersLeftButRevives());
		// p0 is dead but still has its revive, so the turn goes to it.
		GameSession.instance.AdvanceTurn();
		Assert.Same(p0, GameSession.instance.turnCreature);
		Play.Ui.PressPlayerRevive(0);
		Assert.False(p0.dead);

		Play.NextFloor();
		Assert.Null(GameSession.instance.players[1]);
		Assert.DoesNotContain(p1, GameSession.instance.allCreatures);
		Assert.Same(p0, Play.P(0));
		// p0's revive is spent and p1 is gone, so this death ends the game.
		Play.Hit(p0, 100000, Play.Enemies[0]);
		Assert.True(GameSession.instance.gameOver);
	}
}
