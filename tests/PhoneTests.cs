using System.Linq;
using NDream.AirConsole;
using UnityEngine;
using Xunit;

// Phones (AirConsole) join, play their turns, pick items, ready up; a phone that leaves is dropped.
public class PhoneTests
{
	// Boots on AirConsole, connects a phone per "NICK UID COUNTRY" (devices 1, 2, ...; the first is the
	// master) and joins them, with the host's timing (so seed 14 gives the board of the host transcript).
	internal static void JoinPhones(params string[] phones)
	{
		GameHarness.Boot(PlatformManager.Platform.AirConsole, 14);
		// One frame runs before any phone connects.
		GameHarness.Frames(1);
		for (int i = 0; i < phones.Length; i++)
		{
			string[] p = phones[i].Split(' ');
			// Device ids start at 1, and device 1 is the master.
			AirConsole.instance.ConnectDevice(i + 1, p[0], p[1], p[2]);
			GameHarness.Frames(1);
		}
		GameHarness.Wait(0.2f);
		// Connecting alone does not join; each phone must send join.
		for (int i = 0; i < phones.Length; i++) Send(i + 1, "{action:'join'}");
		GameHarness.Wait(0.5f);
	}

	// the master starts the story, then the game; runs until the player queue is up
	internal static void StartPhones()
	{
		Send(1, "{action:'start'}");
		GameHarness.Wait(3f);
		// The first start begins the story and the second, after 3 s, begins the game.
		Send(1, "{action:'start'}");
		GameHarness.RunUntil(() => PlayerQueueManager.instance != null && PlayerQueueManager.instance.currentPlayers.Count > 0, 60f);
	}

	internal static void Send(int device, string json)
	{
		AirConsole.instance.ReceiveMessage(device, json);
		GameHarness.Frames(1);
	}

	// a whole move from the phone: move, one d-pad press per letter (N, S, E, W), confirm, then time to walk
	static void Walk(int device, string path)
	{
		Send(device, "{action:'move'}");
		// The d-pad direction is the index in "NSEW": N 0, S 1, E 2, W 3.
		foreach (char c in path) Send(device, "{action:'dpad',direction:'" + "NSEW".IndexOf(c) + "'}");
		Send(device, "{action:'confirm'}");
		// The wait gives the walk 4 s to finish.
		GameHarness.Wait(4f);
	}

	static Creature Creature(int player) { return GameSession.instance.players[player].creature; }

	[Fact]
	public void PhonesJoinPlayTheirTurnsPickChestItemsAndReadyUpForTheNextFloor()
	{
		JoinPhones("Alice uidA de", "Bob uidB us");
		// The slot after the two joined players still shows SELECT.
		Assert.Equal(new[] { "ALICE", "BOB", "SELECT" }, MainMenuManager.instance.playerJoinText.Take(3).Select(t => t.text));
		Assert.Equal("WAITING FOR ALICE TO START THE GAME", MainMenuManager.instance.infoText.text);
		StartPhones();
		Assert.Equal("ALICE", PlayerQueueManager.instance.playerQueueItems[0].PlayerName.text);

		// Alice walks next to the chest (seed 14) from her phone; each phone picks an item
		Walk(1, "NNNN");
		// The two walks reach the chest only on the seed-14 board.
		Walk(1, "EEENE");
		Assert.True(ItemCacheManager.instance.itemPromptOpen);
		ItemCache chest = ItemCacheManager.instance.currentCache;
		// Any phone may pick its own item, but only the master confirms.
		Send(2, "{action:'selectItem',index:0}");
		Send(1, "{action:'selectItem',index:1}");
		Send(1, "{action:'confirmItems'}");
		Assert.False(ItemCacheManager.instance.itemPromptOpen);
		Assert.Same(chest.items[1], Creature(0).creatureGun.currentGunItem);
		Assert.Same(chest.items[0], Creature(1).creatureGun.currentGunItem);

		// the floor ends (as on the exit tiles): stat points, ready from both phones, the master continues
		GameHarness.Wait(2f);
		GameSession.instance.RaiseEndSession();
		int speed = Creature(0).stats[(int)StatType.Speed].value;
		Send(1, "{action:'upgradeStat',stat:'Speed'}");
		// The second upgrade is refused because the floor gave only one point.
		Send(1, "{action:'upgradeStat',stat:'Speed'}");
		Assert.Equal(speed + 1, Creature(0).stats[(int)StatType.Speed].value);
		Send(1, "{action:'ready'}");
		Send(1, "{action:'continue'}");
		Send(2, "{action:'ready'}");
		Send(2, "{action:'continue'}");
		// Continue does nothing until every phone is ready, so the level stays 0.
		Assert.Equal(0, GameSession.instance.level);
		Assert.Equal("WAITING FOR ALICE TO CONTINUE", PostMatchManager.instance.waitingText.text);
		// Once both phones are ready, the master's continue starts the next floor.
		Send(1, "{action:'continue'}");
		GameHarness.RunUntil(() => GameSession.instance.sessionActive && GameSession.instance.turnCreature == Creature(0), 60f);
		Assert.Equal(1, GameSession.instance.level);

		// the next floor's post-match: a ready slides the start bar in again
		Assert.Equal(0f, PostMatchManager.instance.startSlider.value);
		GameSession.instance.RaiseEndSession();
		Send(2, "{action:'ready'}");
		GameHarness.Wait(1f);
		// One ready slides the start bar in within a second.
		Assert.Equal(1f, PostMatchManager.instance.startSlider.value);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void TurnActionsComeOnlyFromThePhoneOfThePlayerWhoseTurnItIs()
	{
		JoinPhones("Alice uidA de", "Bob uidB us");
		Send(2, "{action:'start'}");
		// A start from a phone other than the master is ignored.
		Assert.False(MainMenuManager.instance.storyStarted);
		StartPhones();
		AirConsole.instance.ConnectDevice(3, "Carol", "uidC", "fr");   // connected, never joined
		GameHarness.Frames(1);
		Assert.Same(Creature(0), GameSession.instance.turnCreature);
		Send(2, "{action:'move'}");
		Send(2, "{action:'skip'}");
		Send(3, "{action:'skip'}");
		Assert.Equal(PlayerActionManager.ActionState.None, PlayerActionManager.instance.currentActionState);
		// Actions from the wrong phones change nothing, so Alice still has both actions.
		Assert.Equal(2, Creature(0).actionsLeft);

		Send(1, "{action:'skip'}");
		Assert.Equal(1, Creature(0).actionsLeft);
		Send(1, "{action:'skip'}");
		Assert.Same(Creature(1), GameSession.instance.turnCreature);
		Assert.Equal(256, PlayerQueueManager.instance.playerProfilePicture.sprite.texture.width);   // Bob's picture, loaded
		// Alice's phone is ignored now that it is Bob's turn.
		Send(1, "{action:'move'}");
		Assert.Equal(PlayerActionManager.ActionState.None, PlayerActionManager.instance.currentActionState);
		Send(2, "{action:'move'}");
		Assert.Equal(PlayerActionManager.ActionState.Path, PlayerActionManager.instance.currentActionState);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void APhoneThatLeavesInItsTurnIsDroppedAndTheGameGoesOn()
	{
		JoinPhones("Alice uidA de", "Bob uidB us");
		StartPhones();
		Send(1, "{action:'skip'}");
		// Two skips use up Alice's two actions and hand the turn to Bob.
		Send(1, "{action:'skip'}");
		Tile bobTile = Creature(1).currentTile, aliceTile = Creature(0).currentTile;
		Send(2, "{action:'move'}");
		Send(2, "{action:'dpad',direction:'North'}");
		// Bob leaves with an unconfirmed path.
		AirConsole.instance.DisconnectDevice(2);
		GameHarness.Wait(1f);

		Assert.True(Creature(1).dead);
		Assert.True(GameSession.instance.dontRespawn[1]);
		Assert.Equal(new[] { 1 }, InGameDisconnectManager.instance.disconnectedPlayersList);
		Assert.Equal(new[] { 0 }, PlayerQueueManager.instance.currentPlayers);
		Assert.Same(Creature(0), GameSession.instance.turnCreature);

		// Bob's unconfirmed path went with him: Alice's move is her own
		Walk(1, "N");
		// Bob's creature stays where it stood.
		Assert.Same(bobTile, Creature(1).currentTile);
		Assert.Equal(aliceTile.position.y + 1, Creature(0).currentTile.position.y);

		// on the next floor the dropped player is gone and Alice plays on
		GameSession.instance.AdvanceSession();
		// The dropped player's slot is empty on the next floor.
		GameHarness.RunUntil(() => GameSession.instance.players[1] == null && GameSession.instance.turnCreature == Creature(0), 60f);
		Assert.Equal(1, GameSession.instance.level);
		Assert.Empty(GameHarness.Errors());
	}
}
