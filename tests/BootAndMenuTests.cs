/*
 * Walks the main menu from boot to the first turn of a two-player game. It presses keys through
 * GameHarness and reads MainMenuManager's screens. It checks joining and leaving, the story's
 * letter-by-letter typing and line fades, and the fade of music and loading screen before the game
 * session is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootAndMenuTests
{
	[Fact]
	public void PlayersJoinAndLeaveThenTheStoryTypesItsLinesAndTheFirstFloorLoads()
	{
		GameHarness.Boot();
		MainMenuManager menu = MainMenuManager.instance;
		AudioSource music = menu.menuMusic.audioSource;
		// Both overlays start hidden while the menu music loops.
		Assert.True(menu.playerJoinScreen.alpha == 0f && menu.loadingScreen.alpha == 0f);
		Assert.True(music.loop && music.isPlaying);
		// Alpha1 and Alpha3 join players 1 and 3 and show the join screen. Slot 2 still reads
		// SELECT, and the info text waits for player 1 to start.
		GameHarness.Key(KeyCode.Alpha1);
		GameHarness.Key(KeyCode.Alpha3);
		Assert.Equal(1f, menu.playerJoinScreen.alpha);
		Assert.Equal("PLAYER 1", menu.playerJoinText[0].text);
		Assert.Equal(menu.playerColors[2], menu.playerJoinImages[2].color);
		Assert.True(menu.innerTriangles[2].enabled && !menu.outterTriangles[2].enabled);
		Assert.Equal("SELECT", menu.playerJoinText[1].text);
		Assert.Equal("WAITING FOR PLAYER 1 TO START THE GAME", menu.infoText.text);

		// Pressing the same keys again makes both players leave, turning slot 3 back to SELECT and
		// black.
		GameHarness.Key(KeyCode.Alpha3);
		GameHarness.Key(KeyCode.Alpha1);
		Assert.Null(PlayerConnectionManager.instance.playerConnections[2]);
		Assert.Equal("SELECT", menu.playerJoinText[2].text);
		Assert.Equal(new Color(0f, 0f, 0f), menu.playerJoinImages[2].color);
		Assert.Equal("AT LEAST 1 PLAYER REQUIRED TO PLAY", menu.infoText.text);

		GameHarness.Key(KeyCode.Alpha1);
		GameHarness.Key(KeyCode.Alpha2);
		GameHarness.Key(KeyCode.Space);
		Text[] lines = menu.storyManager.prologueLines;
		string full = "Line 1";
		List<string> typed = new List<string>();
		// The line is sampled every frame until it has been seen empty and then complete, so the
		// partial texts typed in between are caught.
		GameHarness.RunUntil(() => { typed.Add(lines[0].text); return typed.Contains("") && lines[0].text == full; }, 4f);
		Assert.Contains(typed, t => t.Length > 0 && t.Length < full.Length && full.StartsWith(t));
		Assert.Equal(5, typed.Count(t => t != full));   // one step a frame: 6 letters at 38 a second
		GameHarness.Wait(22f);
		// After the 22 seconds only the fourth line is still visible.
		Assert.Equal(new[] { 0f, 0f, 0f, 1f }, lines.Select(l => l.GetComponent<CanvasGroup>().alpha));
		Assert.Equal("Line 4", lines[3].text);

		// the menu music and the loading screen fade before LevelGen loads
		GameHarness.Key(KeyCode.Space);
		GameHarness.Frames(1);
		Assert.InRange(menu.loadingScreen.alpha, 0.01f, 0.99f);
		GameHarness.RunUntil(() => !music.isPlaying, 1f);
		// The AudioSource itself still exists after the music stops. Assert.True uses Unity's
		// implicit bool check on it.
		Assert.True(music);
		GameHarness.RunUntil(() => GameSession.instance != null && GameSession.instance.sessionActive && GameSession.instance.turnCreature != null, 60f);
		Assert.Equal(2, PlayerConnectionManager.instance.playerConnections.Count(c => c != null));
		Assert.Equal(2, GameSession.instance.players.Count(p => p != null));
		Assert.True(GameSession.instance.currentBoard.generated);
		// Play begins with the turn of the player with index 0.
		Assert.Equal(0, GameSession.instance.turnCreature.playerIndex);
		Assert.Empty(GameHarness.Errors());
	}
}
