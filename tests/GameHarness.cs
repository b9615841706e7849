using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives the game the way the host does: loads "Initialization", runs frames, presses keys, and keeps
// what the game logged so a test can see errors.
public static class GameHarness
{
	public static StringWriter log;

	public static void Boot(PlatformManager.Platform platform = PlatformManager.Platform.Debug, int seed = 1)
	{
		log = new StringWriter();
		// Everything the game writes to Console goes into log, which Errors and Tail read.
		Console.SetOut(log);
		PlatformManager.platforms = 0;
		GameScenes.platform = platform;
		GameScenes.Register();
		// The seed fixes the random board and spawns, so tests can rely on a layout.
		UnityEngine.Random.InitState(seed);
		StandIn.Reset();
		SceneManager.LoadScene("Initialization");
		Wait(1f);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) StandIn.RunFrame();
	}

	public static void Wait(float seconds)
	{
		// The harness runs 30 frames per second, so Wait(4f) is 120 frames.
		Frames(Mathf.RoundToInt(seconds * 30f));
	}

	public static void Key(KeyCode key)
	{
		StandIn.PressKey(key);
		StandIn.RunFrame();
	}

	// Boots, signs players in with the debug join keys, starts the story and then the game, and runs
	// until the first floor is ready and a player's turn has started.
	public static void StartGame(int players = 2, int seed = 1)
	{
		Boot(PlatformManager.Platform.Debug, seed);
		// The join keys are consecutive, so players 0, 1, … press Alpha1, Alpha2, ….
		for (int i = 0; i < players; i++) Key(KeyCode.Alpha1 + i);
		Key(KeyCode.Space);
		Wait(2f);
		// The first Space starts the story and the second, 2 s later, starts the game.
		Key(KeyCode.Space);
		RunUntil(() => GameSession.instance != null && GameSession.instance.sessionActive && GameSession.instance.turnCreature != null
			&& GameSession.instance.turnCreature.GetComponent<Player>() != null, 60f);
	}

	public static void RunUntil(Func<bool> condition, float maxSeconds = 30f)
	{
		// This runs at most maxSeconds × 30 frames. The condition is checked once more, and a
		// failure throws with the log's tail.
		for (int i = 0; i < maxSeconds * 30f && !condition(); i++) StandIn.RunFrame();
		if (!condition()) throw new Exception("timed out; log:\n" + Tail());
	}

	public static T Live<T>() where T : Component
	{
		// This returns null if no live object has the component.
		return StandIn.LiveObjects().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	// Lays one open, discovered room of size x size floor tiles (from (1,1)) over the session's board, so a rule
	// can be checked on a known shape; the room lies in the first room group (for its lighting).
	public static Board OpenArena(int size)
	{
		Board board = new GameObject("Arena").AddComponent<Board>();
		Room room = new Room(new Vector2Int(1, 1), new Vector2Int(size, size));
		// The shared room group gives the arena the lighting of the first room group.
		room.roomGroup = GameSession.instance.currentBoard.rooms[0].roomGroup;
		room.discovered = true;
		foreach (Tile tile in room.tiles) board[tile.position.x, tile.position.y] = tile;
		board.ConnectTiles();
		// An empty list means the arena has no exit tiles.
		board.teleporterTiles = new System.Collections.Generic.List<Tile>();
		// The session's board is replaced, and a caller that needs the real board must set it
		// back.
		GameSession.instance.currentBoard = board;
		return board;
	}

	public static string[] Errors()
	{
		return log.ToString().Split('\n').Where(l => l.StartsWith("Error:") || l.StartsWith("Exception:")).ToArray();
	}

	public static string Tail()
	{
		string s = log.ToString();
		// Only the last 4000 characters are kept, so a timeout message stays readable.
		return s.Length > 4000 ? s.Substring(s.Length - 4000) : s;
	}
}
