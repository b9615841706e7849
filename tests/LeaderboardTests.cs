using System.Linq;
using NDream.AirConsole;
using UnityEngine;
using Xunit;

// At game over the floors and kills are stored and the four leaderboards show them.
public class LeaderboardTests
{
	// each shown entry as "RANK NAMES SCORE [COUNTRY]"
	static string[] Shown(LeaderboardElement[] list)
	{
		// The country is appended only when its field is shown.
		return list.Where(e => e.gameObject.activeSelf)
			.Select(e => e.rank.text + " " + e.username.text + " " + e.score.text + (e.location.gameObject.activeSelf ? " " + e.location.text : "")).ToArray();
	}

	// the phones leave (every player dropped: game over); time for the four requests to be answered
	static void LeaveAll(params int[] devices)
	{
		foreach (int device in devices) AirConsole.instance.DisconnectDevice(device);
		// Dropping every player ends the game; the next 10 s allow the leaderboard requests to be
		// answered.
		GameHarness.RunUntil(() => GameSession.instance.gameOver);
		GameHarness.Wait(10f);
	}

	// Alice and Bob finish one floor (as the debug key A does), then leave
	static void AliceAndBobPlayOneFloor()
	{
		PhoneTests.JoinPhones("Alice uidA de", "Bob uidB us");
		PhoneTests.StartPhones();
		GameSession.instance.AdvanceSession();
		// Level 1 with player 0 to move means the next floor has really started.
		GameHarness.RunUntil(() => GameSession.instance.level == 1 && GameSession.instance.turnCreature == GameSession.instance.players[0].creature, 60f);
		LeaveAll(1, 2);
	}

	// after a reset the phone joins and the master starts a new game
	static void NewGame(int device, string nickname, string uid, string country)
	{
		// ResetGame goes back to the main menu, where a new phone can join.
		GameSession.instance.ResetGame();
		GameHarness.RunUntil(() => MainMenuManager.instance != null);
		AirConsole.instance.ConnectDevice(device, nickname, uid, country);
		GameHarness.Frames(1);
		PhoneTests.Send(device, "{action:'join'}");
		PhoneTests.Send(device, "{action:'start'}");
		GameHarness.Wait(3f);
		// The second start, 3 s after the first, starts the game after the story.
		PhoneTests.Send(device, "{action:'start'}");
		GameHarness.RunUntil(() => GameSession.instance != null && GameSession.instance.sessionActive, 60f);
	}

	[Fact]
	public void GameOverStoresFloorsAndKillsAndTheFourLeaderboardsShowThem()
	{
		AliceAndBobPlayOneFloor();

		LeaderboardManager boards = LeaderboardManager.instance;
		Assert.Equal(new[] { "1 Alice, Bob 1 Germany" }, Shown(boards.globalFloorsList));
		Assert.Equal(new[] { "1 Alice, Bob 1" }, Shown(boards.friendsFloorsList));
		Assert.Equal(new[] { "1 Alice, Bob 0 Germany" }, Shown(boards.globalKillsList));
		Assert.Equal(new[] { "1 Alice, Bob 0" }, Shown(boards.friendsKillsList));
		// A width of 256 shows the profile picture was loaded rather than left as the default.
		Assert.Equal(256, boards.friendsFloorsList[0].icon.sprite.texture.width);   // Alice's picture, loaded
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void WorldListsRankEveryoneFriendsListsOnlyThePlayersCircleAndAnEmptyListSaysSo()
	{
		AliceAndBobPlayOneFloor();

		// Carol (Kosovo, no flag of its own) plays alone and scores less: second in the world, first among her friends
		NewGame(3, "Carol", "uidC", "xk");
		// Carol stays until she is in the player queue, which puts her name on the score.
		GameHarness.RunUntil(() => PlayerQueueManager.instance.currentPlayers.Count > 0);
		LeaveAll(3);
		LeaderboardManager boards = LeaderboardManager.instance;
		Assert.Equal(new[] { "1 Alice, Bob 1 Germany", "2 Carol 0 Kosovo" }, Shown(boards.globalFloorsList));
		// Carol's entry keeps the default icon.
		Assert.Same(boards.ac_defaultSprite, boards.globalFloorsList[1].icon.sprite);
		// The friends list holds only the circle of this game's players, so Alice and Bob are not
		// on it.
		Assert.Equal(new[] { "1 Carol 0" }, Shown(boards.friendsFloorsList));

		// Dave leaves before the game lists its players: a score with no one's name, no friends list
		NewGame(4, "Dave", "uidD", "us");
		// Dave leaves before he is queued, so his score carries no name.
		LeaveAll(4);
		boards = LeaderboardManager.instance;
		string[] world = Shown(boards.globalFloorsList);
		Assert.Equal(new[] { "1 Alice, Bob 1 Germany", "2 Carol 0 Kosovo" }, world.Take(2));
		// The empty name leaves two spaces. Dave's 0 ties Carol's and shares rank 2.
		Assert.StartsWith("2  0", world[2]);   // a tie shares the rank
		Assert.Empty(Shown(boards.friendsFloorsList));
		Assert.Equal("NO HIGHSCORES FOUND", boards.friendsFloorsLoading.loadingText.text);
		Assert.Equal("NO HIGHSCORES FOUND", boards.friendsKillsLoading.loadingText.text);
		Assert.Empty(GameHarness.Errors());
	}
}
