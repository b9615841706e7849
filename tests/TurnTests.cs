using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TurnTests
{
	[Fact]
	public void PlayersSpendTheirActionsInTurnAndTheQueueShowsWhoseTurnItIs()
	{
		GameHarness.StartGame(2);
		GameHarness.Wait(4.5f);
		GameSession session = GameSession.instance;
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		List<PlayerQueueItem> queue = PlayerQueueManager.instance.playerQueueItems;
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Assert.Same(p1, session.turnCreature);
		Assert.Equal(2, p1.actionsLeft);
		Assert.Equal(new[] { "PLAYER 01", "PLAYER 02" }, queue.Select(q => q.PlayerName.text));
		Assert.Equal("2", queue[0].actionsValue.text);
		Assert.Equal(p1.health.ToString(), queue[0].hpValue.text);

		// Each skip spends one action without ending the turn.
		ui.PressSkip();
		GameHarness.Frames(1);
		Assert.Equal(1, p1.actionsLeft);
		Assert.Equal("1", queue[0].actionsValue.text);

		ui.PressSkip();
		// Health changes before the frame, so the queue must refresh its hp text.
		p1.health -= 40;
		GameHarness.Frames(1);
		Assert.Same(p2, session.turnCreature);
		// The queue reorders so that the creature whose turn it is comes first.
		Assert.Equal(new[] { "PLAYER 02", "PLAYER 01" }, queue.Select(q => q.PlayerName.text));
		Assert.Equal("2", queue[0].actionsValue.text);
		Assert.Equal(p1.health.ToString(), queue[1].hpValue.text);
		Assert.Equal("IT IS PLAYER 02'S TURN", PlayerQueueManager.instance.infoText.text);

		// an aggroed enemy takes its turn after the players, then the first player's turn comes round again
		Creature enemy = session.GetCreatureTeam("Enemies")[0];
		enemy.aggroed = true;
		ui.PressSkip();
		ui.PressSkip();
		// The enemy's turn starts at once on the last skip and plays out by itself.
		Assert.Same(enemy, session.turnCreature);
		GameHarness.RunUntil(() => session.turnCreature == p1, 20f);
		Assert.Equal("PLAYER 01", queue[0].PlayerName.text);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void PlayersComeFirstUnaggroedAndDeadEnemiesAreSkippedAndActionsComeFromTheStat()
	{
		GameHarness.StartGame(2);
		GameSession session = GameSession.instance;
		List<Creature> all = session.allCreatures;
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Assert.Equal(new[] { p1, p2 }, all.Take(2));
		Assert.All(all.Skip(2), c => Assert.Equal("Enemies", c.teamID));
		Creature deadEnemy = all[2], enemy = all[3];
		// A dead enemy must be skipped even when aggroed.
		deadEnemy.aggroed = true;
		deadEnemy.dead = true;
		enemy.aggroed = true;
		// The stat is set before p2's turn starts, so its new turn has 3 actions.
		p2.stats[(int)StatType.Actions].value = 3;
		List<Creature> order = new List<Creature>();
		// Subscribed after p1's turn has begun, so p1 only appears when its turn comes round
		// again.
		session.StartTurn += order.Add;

		p1.EndAction();
		p1.EndAction();
		Assert.Equal(3, p2.actionsLeft);
		for (int i = 0; i < 3; i++) p2.EndAction();
		GameHarness.RunUntil(() => session.turnCreature == p1, 20f);

		Assert.Equal(new[] { p2, enemy, p1 }, order);
		// A new turn refills actions from the stat.
		Assert.Equal(2, p1.actionsLeft);
	}
}
