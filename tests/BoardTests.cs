/*
 * Checks board generation, layout and queries at several levels. The tests cover a full boot
 * through the menu into the first floor, many seeded generations for room and door rules, a
 * hand-built board for indexing and neighbour queries, room discovery with its fog, and the tile
 * direction maths. The live tests go through GameHarness and read results from GameSession, the
 * board, ChestSpawner, FogOfWar and the elevator. The query test builds a Board and its tiles
 * itself and calls ConnectTiles before any lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
	[Fact]
	public void FirstFloorIsGeneratedStyledLitFoggedAndRisesInTheElevator()
	{
		// Alpha1 and Alpha2 join two players and Space starts the story. The second Space, two
		// seconds later, moves on to loading, as in BootAndMenuTests.
		GameHarness.Boot();
		GameHarness.Key(KeyCode.Alpha1);
		GameHarness.Key(KeyCode.Alpha2);
		GameHarness.Key(KeyCode.Space);
		GameHarness.Wait(2f);
		GameHarness.Key(KeyCode.Space);
		List<string> loading = new List<string>();
		// Each poll records the loading text only when it changes, so each step appears once.
		GameHarness.RunUntil(() =>
		{
			string text = LoadingScreen.instance != null ? LoadingScreen.instance.text.text : null;
			if (!string.IsNullOrEmpty(text) && (loading.Count == 0 || loading[loading.Count - 1] != text)) loading.Add(text);
			return GameSession.instance != null && GameSession.instance.sessionActive;
		}, 60f);

		string[] steps = { "Generating board...", "Styling board...", "Spawning board...", "Spawning chests...", "Spawning lights...", "Generating props..",
			"Baking lights  0%", "Spawning enemies...", "Creating fog of war...", "Finalizing..." };
		// All baking progress texts except the 0% one are dropped, so the expected steps do not
		// depend on how many updates showed. The 100% text must still have appeared, and the
		// loading screen ends fully faded.
		Assert.Equal(steps, loading.Where(t => !t.StartsWith("Baking") || t.EndsWith(" 0%")));
		Assert.Contains("Baking lights  100%", loading);
		Assert.Equal(0f, LoadingScreen.instance.canvasGroup.alpha);

		GameSession session = GameSession.instance;
		Board board = session.currentBoard;
		// The last room is the exit, and the teleporter tiles must belong to it.
		Room last = board.rooms[board.rooms.Count - 1];
		Assert.True(board.rooms.Count >= 4 && board.doors.Count >= 2);
		Assert.All(board.doors, d => Assert.Same(d, board[d.position.x, d.position.y]));
		Assert.All(board.teleporterTiles, t => Assert.Same(last, t.sourceRoom));
		Assert.NotEmpty(session.boardStyler.boardObjects);
		Assert.All(board.rooms, r => Assert.NotNull(r.boardObject));
		Assert.NotEmpty(ChestSpawner.instance.chests);
		Assert.All(ChestSpawner.instance.chests, c => Assert.True(c.currentTile.isProp && c.currentTile.type == TileType.Item));
		List<Creature> enemies = session.GetCreatureTeam("Enemies");
		Assert.NotEmpty(enemies);
		// Enemies start neither in the first two rooms nor in the exit, and none is aggroed.
		Assert.All(enemies, e => Assert.True(board.rooms.IndexOf(e.currentTile.sourceRoom) >= 2 && e.currentTile.sourceRoom != last && !e.aggroed));
		// Each room group has baked vertex colours with some red, and the baker holds exactly
		// those groups, in board order.
		Assert.All(board.roomGroups, g => Assert.Contains(g.groupObject.GetComponent<VertexBakingGroup>().meshFilters, m => m.mesh.colors.Any(c => c.r > 0f)));
		Assert.Equal(board.roomGroups.Select(g => g.groupObject.GetComponent<VertexBakingGroup>()), session.vertexBaker.bakingGroups);
		// Only rooms in the first room's group start discovered. The fog texture, read at tile
		// positions, is clear at the start room's centre and opaque at the exit's.
		Assert.All(board.rooms, r => Assert.Equal(r.roomGroup == board.rooms[0].roomGroup, r.discovered));
		Assert.Equal(0f, FogOfWar.instance.fogTexture.GetPixel(board.rooms[0].center.x, board.rooms[0].center.y).a);
		Assert.Equal(1f, FogOfWar.instance.fogTexture.GetPixel(last.center.x, last.center.y).a);

		ElevatorRoom elevator = session.boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>();
		Assert.Equal("FLOOR 1", elevator.floorText.text);
		// Two frames in, the elevator is still below -3 and carries player two at its height.
		// After 4.5 seconds it is at 0 and its doors are hidden.
		GameHarness.Frames(2);
		Assert.True(elevator.heightObject.position.y < -3f);
		Assert.Equal(elevator.heightObject.position.y, session.players[1].transform.position.y);
		GameHarness.Wait(4.5f);
		Assert.Equal(0f, elevator.heightObject.localPosition.y);
		Assert.Equal(0f, session.players[1].transform.position.y);
		Assert.False(elevator.doors.activeSelf);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void GeneratedRoomsNeverOverlapAreReachableThroughDoorsAndEndInTheExitElevator()
	{
		GameHarness.StartGame(1);
		Board board = GameSession.instance.currentBoard;
		int obstacles = 0;
		// Two levels times eight seeds gives 16 boards, and ResetBoard clears the last one before
		// each.
		foreach (int level in new[] { 0, 3 })
		{
			for (int seed = 0; seed < 8; seed++)
			{
				Random.InitState(seed);
				board.ResetBoard();
				GameSession.instance.boardGenerator.GenerateBoard(level);
				List<Room> rooms = board.rooms;

				// Bounds are compared inclusively, so no tile may lie within two rooms' bounds,
				// though rooms may sit side by side.
				for (int i = 0; i < rooms.Count; i++)
					for (int j = i + 1; j < rooms.Count; j++)
						Assert.False(rooms[i].max.x >= rooms[j].min.x && rooms[j].max.x >= rooms[i].min.x
							&& rooms[i].max.y >= rooms[j].min.y && rooms[j].max.y >= rooms[i].min.y, "rooms " + i + " and " + j + " overlap");

				foreach (Door door in board.doors)
				{
					// The tile one step back from a door, against its direction, is in its source
					// room, and the tile one step ahead is in its target room.
					Vector2Int step = Tile.DirectionToOffset(door.direction);
					Assert.Same(door.sourceRoom, board[door.position.x - step.x, door.position.y - step.y].sourceRoom);
					Assert.Same(door.targetRoom, board[door.position.x + step.x, door.position.y + step.y].sourceRoom);
				}

				// every floor tile of every room is reached from the start walking floors and doors: doors join the
				// rooms, and no obstacle cuts a room group in two
				Tile start = board[rooms[0].center.x, rooms[0].center.y];
				HashSet<Tile> reached = new HashSet<Tile> { start };
				Queue<Tile> open = new Queue<Tile>(reached);
				// Breadth-first search over cardinal connections that enters only Flat or Door
				// tiles. Add returns false for a tile already seen, so each tile is queued once.
				while (open.Count > 0)
					foreach (TileConnection c in open.Dequeue().cardinalConnections)
						if ((c.connectedTile.type & (TileType.Flat | TileType.Door)) != 0 && reached.Add(c.connectedTile)) open.Enqueue(c.connectedTile);
				Assert.All(rooms.SelectMany(r => r.tiles).Where(t => t.type == TileType.Flat), t => Assert.Contains(t, reached));
				Assert.All(board.roomGroups, g => Assert.False(g.HasIslands()));
				// Props are counted only in rooms between the first and the exit, summed over all
				// 16 boards, and there must be at least one in total.
				obstacles += rooms.Skip(1).Take(rooms.Count - 2).Sum(r => r.tiles.Count(t => t.isProp));

				Room exit = rooms[rooms.Count - 1];
				// The exit's two spans, max minus min, add up to 7, for example 3 and 4. It holds
				// 16 distinct teleporter tiles, and teleporterTile itself is floor.
				Assert.Equal(7, exit.max.x - exit.min.x + exit.max.y - exit.min.y);
				Assert.Equal(16, board.teleporterTiles.Distinct().Count());
				Assert.All(board.teleporterTiles, t => Assert.Same(exit, t.sourceRoom));
				Assert.Equal(TileType.Flat, board.teleporterTile.type);
			}
		}
		Assert.True(obstacles > 0);
	}

	[Fact]
	public void BoardIndexesTilesConnectsNeighboursAndAnswersRadiusQueries()
	{
		// A bare 5 by 3 board of floor tiles. ConnectTiles must run before any neighbours are
		// read.
		Board board = new GameObject("Board").AddComponent<Board>();
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 3; y++)
				board[x, y] = new Tile(new Vector2Int(x, y), TileType.Flat);
		board.ConnectTiles();

		// maxPosition is one past the highest index on each axis. Any position outside 0..4 by
		// 0..2 reads as null.
		Assert.Equal(new Vector2Int(5, 3), board.maxPosition);
		Assert.Equal(new Vector2Int(3, 2), board[3, 2].position);
		Assert.Null(board[-1, 0]);
		Assert.Null(board[5, 0]);
		Assert.Null(board[0, 3]);

		Tile middle = board[2, 1];
		// The middle tile 2,1 has all eight neighbours, and its cardinal ones come in the order
		// North, South, East, West. The corner 0,0 has only its three neighbours on the board and
		// no West one.
		Assert.Equal(8, middle.connections.Count);
		Assert.Equal(new[] { Direction.North, Direction.South, Direction.East, Direction.West }, middle.cardinalConnections.Select(c => c.direction));
		Assert.Same(board[3, 2], middle.connections.Find(c => c.direction == Direction.NorthEast).connectedTile);
		Assert.Same(board[1, 0], middle.connections.Find(c => c.direction == Direction.SouthWest).connectedTile);
		Assert.Equal(3, board[0, 0].connections.Count);
		Assert.Null(board[0, 0].connections.Find(c => c.direction == Direction.West).connectedTile);

		// At radius 1 around 2,1 the full 3 by 3 square gives 9 tiles, and the true flag keeps the
		// 5 within one step. With the flag at radius 2, row 1 gives 5 tiles and rows 0 and 2 give
		// 3 each, 11 in all. The At versions keep only the outer ring: 8, 4, and 2 + 4 = 6.
		Assert.Equal(9, board.GetTilesInRadius(middle.position, 1).Count);
		Assert.Equal(5, board.GetTilesInRadius(middle.position, 1, true).Count);
		Assert.Equal(11, board.GetTilesInRadius(middle.position, 2, true).Count);
		Assert.Equal(8, board.GetTilesAtRadius(middle.position, 1).Count);
		Assert.Equal(4, board.GetTilesAtRadius(middle.position, 1, true).Count);
		Assert.Equal(6, board.GetTilesAtRadius(middle.position, 2, true).Count);
		// Going East from 0,1 with range 9 yields the tiles after the start and ends at the
		// board's edge, 4,1.
		Assert.Equal(new[] { board[1, 1], board[2, 1], board[3, 1], board[4, 1] }, board.GetTilesInDirection(board[0, 1], Direction.East, 9));
	}

	[Fact]
	public void DiscoveringARoomOpensItsWholeGroupAndLiftsItsFog()
	{
		GameHarness.StartGame(1);
		Board board = GameSession.instance.currentBoard;
		Room start = board.rooms[0], joined = board.rooms[1];
		Assert.Same(start.roomGroup, joined.roomGroup);
		Texture2D fog = FogOfWar.instance.fogTexture;

		// Hiding the joined room hides its whole group, start included, and makes the fog over
		// both opaque.
		joined.SetDiscovered(false, true);
		Assert.False(start.discovered || board.TileIsDiscovered(board[start.center.x, start.center.y]));
		Assert.Equal(1f, fog.GetPixel(start.min.x, start.min.y).a);
		Assert.Equal(1f, fog.GetPixel(joined.max.x, joined.max.y).a);

		// Discovering the start room reveals the joined one too. Fog clears inside both rooms, but
		// the tile diagonally past the joined room's max stays opaque, and rooms of other groups
		// stay hidden.
		start.SetDiscovered(true, true);
		Assert.True(joined.discovered && board.TileIsDiscovered(board[joined.center.x, joined.center.y]));
		Assert.Equal(0f, fog.GetPixel(start.min.x, start.min.y).a);
		Assert.Equal(0f, fog.GetPixel(joined.max.x, joined.max.y).a);
		Assert.Equal(1f, fog.GetPixel(joined.max.x + 1, joined.max.y + 1).a);
		Assert.All(board.rooms.Where(r => r.roomGroup != start.roomGroup), r => Assert.False(r.discovered));
	}

	[Fact]
	public void TileDirectionsRotationsAndOffsetsAgree()
	{
		// Clockwise from North, 45 degrees apart.
		Direction[] clockwise = { Direction.North, Direction.NorthEast, Direction.East, Direction.SouthEast,
			Direction.South, Direction.SouthWest, Direction.West, Direction.NorthWest };
		Ability ability = new Ability();
		for (int i = 0; i < 8; i++)
		{
			Direction d = clockwise[i];
			Assert.Equal(i * 45f, Tile.DirectionToRotation(d));
			// Rotations wrap, so adding or subtracting 360 gives the same direction, and a 10
			// degree offset still maps to it.
			Assert.Equal(d, Tile.RotationToDirection(i * 45f + 360f));
			Assert.Equal(d, Tile.RotationToDirection(i * 45f - 360f + 10f));
			Assert.Equal(i % 2 == 1, Tile.IsDirectionDiagonal(d));
			Vector2Int offset = Tile.DirectionToOffset(d);
			Assert.Equal(d, Tile.RotationToDirection(Tile.GetRotation(new Vector2Int(5, 5), new Vector2Int(5 + offset.x, 5 + offset.y))));
			// The adjacent directions are the direction itself, then its counter-clockwise and
			// clockwise neighbours.
			Assert.Equal(new[] { d, clockwise[(i + 7) % 8], clockwise[(i + 1) % 8] }, Tile.GetAdjacentDirections(d));
			// With true, RotateOffset turns an offset 90 degrees clockwise, two places along the
			// list. With false it turns 90 degrees the other way.
			Assert.Equal(Tile.DirectionToOffset(clockwise[(i + 2) % 8]), Tile.RotateOffset(offset, true));
			Assert.Equal(Tile.DirectionToOffset(clockwise[(i + 6) % 8]), Tile.RotateOffset(offset, false));
		}
		Assert.Equal(new Vector2Int(0, 0), Tile.DirectionToOffset(Direction.Center));
		// an ability shape drawn facing North turns the same way the tile offsets do
		foreach (Direction d in new[] { Direction.East, Direction.South, Direction.West })
		{
			Vector2Int turned = new Vector2Int(1, 2);
			// East, South and West sit at indexes 2, 4 and 6, so the offset is turned one, two and
			// three quarter turns.
			for (int r = 0; r < System.Array.IndexOf(clockwise, d) / 2; r++) turned = Tile.RotateOffset(turned, true);
			Assert.Equal(turned, ability.RotateTilePositionTo(new Vector2Int(1, 2), d));
		}
	}
}
