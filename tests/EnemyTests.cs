using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	// Player 1 walks through the door of the crawlers' room; the aggroed crawlers take it as target,
	// path to it and hit it, then the turn comes back to the player.
	[Fact]
	public void AggroedEnemiesHuntAndHitThePlayer()
	{
		// Seed 26 fixes the board that the two hard-coded paths below are laid out for. Another
		// seed or a board change makes them walk into walls.
		Play.Start(1, 26);
		Creature player = Play.P(0);
		Play.Move(Direction.North, Direction.North, Direction.North, Direction.North);
		Play.Move(Direction.West, Direction.West, Direction.North, Direction.West);
		// This waits through every enemy turn until control is back with player 1 and the player
		// stands idle; it times out after 60 s.
		Play.UntilTurnOf(player);

		List<Creature> hunters = Play.Enemies.Where(e => e.aggroed).ToList();
		Assert.NotEmpty(hunters);
		Assert.All(hunters, e => Assert.Same(player, e.GetComponent<AI>().currentTargetCreature));
		// A Manhattan distance of 1 means at least one hunter ended on a tile orthogonally next to
		// the player.
		Assert.Contains(hunters, e => Vector2Int.DistanceMan(e.currentTile.position, player.currentTile.position) == 1);
		Assert.True(player.health < player.GetMaxHealthValue());
		Assert.Empty(GameHarness.Errors());
	}

	// Dijkstra over walls, props and doors, blocked by living creatures of any team (the dead only on request);
	// the target tile may hold its creature; the path leaves out the start tile.
	[Fact]
	public void PathfindingRespectsTerrainAndBlockers()
	{
		Board board = Play.Grid(
			"########",
			"#......#",
			"#.####.#",
			"#..D...#",
			"########");
		// The first text row is the highest, so y = 1 is the row "#..D...#" with the door at
		// (3,1). Start (1,1), middle (4,1) and target (6,1) lie on that row.
		Tile start = board[1, 1], target = board[6, 1], middle = board[4, 1];
		TileType walk = TileType.Flat | TileType.Door;
		// Every query is made for the "Enemies" team, so later steps can show whether the
		// blocker's team matters.
		System.Func<TileType, bool, bool, PFPath> path = (terrain, blocking, deadBlocking) =>
			PFSolverDijkstra.Pathfind(new PathQuery(board, start, target, terrain, blocking, deadBlocking, "Enemies"));

		// Straight east the path is (2,1), door (3,1), (4,1), (5,1), (6,1), which is 5 tiles
		// without the start. The way round the top is 9 tiles: (1,2), (1,3) … (6,3), (6,2), (6,1).
		PFPath through = path(walk, true, false);
		Assert.Equal(5, through.distance);
		Assert.Same(board[2, 1], through.tiles[0]);
		Assert.Same(target, through.tiles.Last());
		// The door is tiles[1]. Counting over the first five tiles finds it, counting over the
		// first one does not.
		Assert.Equal(1, through.GetNumberOfDoors(5));
		Assert.Equal(0, through.GetNumberOfDoors(1));
		// With only Flat walkable the door is closed, leaving the 9-tile route over the top.
		Assert.Equal(9, path(TileType.Flat, true, false).distance);

		Creature blocker = Play.Body("Players", middle);
		// A living creature on (4,1) forces the detour, but only while blocking is requested.
		Assert.Equal(9, path(walk, true, false).distance);
		Assert.Equal(5, path(walk, false, false).distance);
		blocker.teamID = "Enemies";
		// A creature of the querying team blocks as well.
		Assert.Equal(9, path(walk, true, false).distance);
		blocker.teamID = "Players";
		blocker.dead = true;
		// A dead creature lets the path through unless deadBlocking is set.
		Assert.Equal(5, path(walk, true, false).distance);
		Assert.Equal(9, path(walk, true, true).distance);

		Play.Body("Players", target);
		// A creature on the target does not block it, so the result stays 9 rather than null.
		Assert.Equal(9, path(walk, true, true).distance);
		board[1, 2].isProp = true;
		// A prop at (1,2) shuts the top route and the dead body shuts the door route, so no path
		// exists.
		Assert.Null(path(walk, true, true));
		// Even with no blockers, a closed door plus the prop leave no route.
		Assert.Null(path(TileType.Flat, false, false));
	}

	// A path tile in the enemy's room group within the aggro distance warns (open eye, not when cloaked) and
	// aggroes on confirm; a known player ending its path past the unaggro distance shows the closed eye and is
	// forgotten. The enemy's own moves aggro and forget players the same way.
	[Fact]
	public void AggroAndUnaggroDistancesAndWarnings()
	{
		Play.Start(1);
		GameSession session = GameSession.instance;
		Creature player = Play.P(0);
		Creature enemy = Play.Enemies[0];
		AI ai = enemy.GetComponent<AI>();
		// The first active health UI under the enemy shows its warning eyes.
		CreatureHealthUI eyes = ai.uiHolder.Cast<Transform>().Select(t => t.GetComponent<CreatureHealthUI>()).First(u => u.gameObject.activeSelf);
		Tile near = enemy.currentTile.sourceRoom.tiles.First(t => t.occupier == null && !t.isProp && Play.Distance(t, enemy.currentTile) < ai.properties.aggroDistance);
		Tile far = session.currentBoard.rooms.SelectMany(r => r.tiles).First(t => Play.Distance(t, enemy.currentTile) > ai.properties.unaggroDistance);
		List<Creature> aggroed, unaggroed;

		// The path is checked tile by tile, so a far tile before the near one still aggroes.
		session.GetAggroedEnemies(new List<Tile> { far, near }, player, out aggroed, out unaggroed);
		Assert.Contains(enemy, aggroed);
		Assert.True(eyes.eyeObject.activeSelf);
		player.cloaked = true;
		// A cloaked player still aggroes the enemy but gets no warning eye.
		session.GetAggroedEnemies(new List<Tile> { near }, player, out aggroed, out unaggroed);
		Assert.Contains(enemy, aggroed);
		Assert.False(eyes.eyeObject.activeSelf);
		player.cloaked = false;
		session.GetAggroedEnemies(new List<Tile> { far }, player, out aggroed, out unaggroed);
		Assert.DoesNotContain(enemy, aggroed);

		session.AggroAndUnaggroEnemies(player, new List<Creature> { enemy }, new List<Creature>());
		Assert.True(enemy.aggroed);
		Assert.Contains(player, ai.knownPlayerCreatures);
		Assert.False(eyes.eyeObject.activeSelf);
		// An enemy that is already aggroed is not aggroed again. The path ends at the far tile, so
		// the enemy is listed as unaggroed.
		session.GetAggroedEnemies(new List<Tile> { near, far }, player, out aggroed, out unaggroed);
		Assert.DoesNotContain(enemy, aggroed);
		Assert.Equal(new[] { enemy }, unaggroed);
		Assert.True(eyes.closedEyeObject.activeSelf);
		session.AggroAndUnaggroEnemies(player, new List<Creature>(), unaggroed);
		Assert.False(enemy.aggroed);
		Assert.Empty(ai.knownPlayerCreatures);

		// This is the enemy's own path. A tile next to the player brings the player within aggro
		// range.
		ai.AggroAndDeaggroCreatures(new List<Tile> { player.currentTile.connections[0].connectedTile });
		Assert.True(enemy.aggroed);
		ai.AggroAndDeaggroCreatures(new List<Tile> { session.currentBoard.rooms.SelectMany(r => r.tiles).First(t => Play.Distance(t, player.currentTile) > ai.properties.unaggroDistance) });
		Assert.False(enemy.aggroed);
	}

	// Health, gun power, defense, speed and range grow with the floor; health and power shrink with fewer players.
	[Fact]
	public void EnemyLevelScalesByFloorAndPlayerCount()
	{
		Play.Start(1);
		AI crawler = Play.Enemies.Select(e => e.GetComponent<AI>()).First(a => a.name.StartsWith("Crawler"));
		// base: HP 2, GunPower 1, Speed 2, Range 1, Defense 0
		int[][] cases =
		{
			// level, players, HP, GunPower, Speed, Range, Defense
			new[] { 0, 1, 1, 1, 2, 1, 0 },
			new[] { 5, 1, 4, 3, 4, 3, 4 },
			new[] { 5, 2, 5, 3, 4, 3, 6 },
			new[] { 5, 4, 7, 4, 4, 3, 9 },
		};
		foreach (int[] c in cases)
		{
			// Extra players are only ever signed in and never out, so the cases must keep their
			// player counts in rising order.
			for (int p = 1; p < 4; p++)
			{
				if (p < c[1] && PlayerConnectionManager.instance.playerConnections[p] == null) PlayerConnectionManager.instance.SignInPlayer(p, "extra" + p);
			}
			// The level is set after the sign-ins, so the stats reflect the current player count.
			crawler.SetEnemyLevel(c[0]);
			Stat[] stats = crawler.creature.stats;
			Assert.Equal(c.Skip(2).ToArray(), new[] { stats[(int)StatType.HP].value, stats[(int)StatType.GunPower].value,
				stats[(int)StatType.Speed].value, stats[(int)StatType.Range].value, stats[(int)StatType.Defense].value });
		}
	}

	// The most threatening known player is the target, else the nearest; cloaked players are dropped.
	// A shot from afar makes the enemy know the shooter.
	[Fact]
	public void TargetIsChosenByThreatThenDistance()
	{
		Play.Start(2);
		Creature p0 = Play.P(0), p1 = Play.P(1);
		// P1 is placed diagonally next to p0.
		p1.TeleportTo(GameSession.instance.currentBoard[p0.currentTile.position.x + 1, p0.currentTile.position.y - 1]);
		AI shot = Play.Enemies[0].GetComponent<AI>(), calm = Play.Enemies[1].GetComponent<AI>();
		List<Tile> spots = GameSession.instance.currentBoard.rooms[1].tiles.Where(t => t.occupier == null && !t.isProp && t.type == TileType.Flat).ToList();
		shot.creature.TeleportTo(spots[0]);
		calm.creature.TeleportTo(spots.Last());
		// Damage from p1 makes the shot enemy know p1 even though p1 shot from outside its room.
		shot.creature.TakeDamage(new DamageData(10, p1, shot.creature, p1.color, false));
		Assert.Equal(new[] { p1 }, shot.knownPlayerCreatures);
		shot.AddKnownPlayer(p0);
		calm.AddKnownPlayer(p1);
		calm.AddKnownPlayer(p0);
		Creature nearest = Play.Distance(p0.currentTile, calm.creature.currentTile) < Play.Distance(p1.currentTile, calm.creature.currentTile) ? p0 : p1;
		// P0 is nearer to the shot enemy, so targeting p1 can only come from threat.
		Assert.True(Play.Distance(p0.currentTile, shot.creature.currentTile) < Play.Distance(p1.currentTile, shot.creature.currentTile));

		Play.EnemyTurn(shot.creature);
		Play.EnemyTurn(calm.creature);
		Assert.Same(p1, shot.currentTargetCreature);
		Assert.Same(nearest, calm.currentTargetCreature);
		// Cloaking p1 drops it, and the target falls back to p0.
		p1.cloaked = true;
		Play.EnemyTurn(shot.creature);
		Assert.Same(p0, shot.currentTargetCreature);
	}

	// A crawler walks to the nearest tile it can hit from and hits in the same turn; boxed in, it skips its
	// actions and the turn goes on.
	[Fact]
	public void VantageIsTheNearestAttackTileElseTheTurnIsSkipped()
	{
		Play.Start(1);
		Creature player = Play.P(0);
		// The room must span at least four columns, so the crawler at min.x and the player at
		// min.x+3 share a row inside it.
		Creature crawler = Play.Enemies.First(e => e.name.StartsWith("Crawler") && e.currentTile.sourceRoom.max.x - e.currentTile.sourceRoom.min.x >= 3);
		Room room = crawler.currentTile.sourceRoom;
		// The other enemies are moved off the room so they neither block nor act on the player.
		foreach (Creature other in Play.Enemies.Where(e => e != crawler)) other.TeleportTo(GameSession.instance.currentBoard[0, 0]);
		// Doors are left as they are. Every other tile is cleared so the only obstacle is the one
		// set later.
		foreach (Tile t in room.tiles.Where(t => !(t is Door))) { t.isProp = false; t.type = TileType.Flat; }
		room.SetDiscovered(true, true);
		crawler.TeleportTo(room[room.min.x, room.min.y + 1]);
		player.TeleportTo(room[room.min.x + 3, room.min.y + 1]);
		crawler.GetComponent<AI>().AddKnownPlayer(player);

		Play.EnemyTurn(crawler);
		// The crawler stops on min.x+2, the nearest tile next to the player, and hits from there
		// in the same turn.
		Assert.Same(room[room.min.x + 2, room.min.y + 1], crawler.currentTile);
		Assert.True(player.health < player.GetMaxHealthValue());

		crawler.TeleportTo(room[room.min.x, room.min.y + 1]);
		// Props on every neighbour leave the crawler no move. The turn must still end, or
		// EnemyTurn would time out.
		foreach (TileConnection c in crawler.currentTile.connections) c.connectedTile.isProp = true;
		int health = player.health;
		Play.EnemyTurn(crawler);
		Assert.Same(room[room.min.x, room.min.y + 1], crawler.currentTile);
		Assert.Equal(health, player.health);
	}

	// Below the health threshold a brute heals itself, then not again until its cooldown has run out.
	[Fact]
	public void SelfHealBelowThresholdWithCooldown()
	{
		Play.Start(1);
		EnemySpawner spawner = GameSession.instance.enemySpawner;
		Tile tile = GameSession.instance.currentBoard.rooms[0].tiles.First(t => t.occupier == null && !t.isProp && t.type == TileType.Flat);
		Creature brute = spawner.SpawnEnemy(spawner.enemyPrefabs[2].prefab, tile, 0).GetComponent<Creature>();
		GameHarness.Frames(1);
		brute.GetComponent<AI>().SetEnemyLevel(0);
		brute.InitializeCreature();
		// EnemyTurn looks the creature up in allCreatures, so the spawned brute must be added by
		// hand.
		GameSession.instance.allCreatures.Add(brute);
		int max = brute.GetMaxHealthValue();
		System.Func<float, int> turnFrom = fraction =>
		{
			brute.health = Mathf.RoundToInt(max * fraction);
			int before = brute.health;
			Play.EnemyTurn(brute);
			return brute.health - before;
		};

		// At 60% of max health the brute does not heal.
		Assert.Equal(0, turnFrom(0.6f));
		Assert.True(turnFrom(0.3f) > 0);
		// The turn straight after a heal falls within the cooldown, even at 30%.
		Assert.Equal(0, turnFrom(0.3f));
		// After one turn without healing, the cooldown has run out.
		Assert.True(turnFrom(0.3f) > 0);
	}
}

// What several tests do: the debug UI's buttons, creatures put in place, turns run to their end.
static class Play
{
	public static DebugUIManager Ui { get { return DebugUIManager.instance; } }
	public static List<Creature> Enemies { get { return GameSession.instance.GetCreatureTeam("Enemies"); } }

	// The game started as the harness does, and its elevator intro over
	public static void Start(int players, int seed = 1)
	{
		GameHarness.StartGame(players, seed);
		// This is 4 s, or 120 frames, for the elevator intro.
		GameHarness.Wait(4f);
	}

	// The Done button of the upgrade window; runs until the next floor's first turn has started
	public static void NextFloor()
	{
		bool started = false;
		// The handler is subscribed before the button is pressed, so a StartSession raised at once
		// is not missed.
		GameSession.instance.StartSession += () => started = true;
		Ui.StatsDone();
		GameHarness.RunUntil(() => started, 30f);
	}

	public static Creature P(int index)
	{
		return GameSession.instance.players[index].creature;
	}

	// The turn creature walks the d-pad path, as the Move, d-pad and Confirm buttons do; waits until it stands
	// (or a chest's item prompt holds it).
	public static void Move(params Direction[] path)
	{
		Creature walker = GameSession.instance.turnCreature;
		Ui.PressMove();
		// One frame after each press lets the UI handle it before the next press.
		GameHarness.Frames(1);
		foreach (Direction d in path)
		{
			Ui.PressDPad((int)d);
			GameHarness.Frames(1);
		}
		Ui.PressConfirm();
		// An open item prompt stops the walk, so waiting for isMoving alone would time out.
		GameHarness.RunUntil(() => !walker.isMoving || ItemCacheManager.instance.itemPromptOpen);
	}

	public static void UntilTurnOf(Creature creature)
	{
		GameHarness.RunUntil(() => GameSession.instance.turnCreature == creature && !creature.isMoving && !creature.isActing, 60f);
	}

	// The enemy takes a whole turn now, then play goes on to the next creature.
	public static void EnemyTurn(Creature enemy)
	{
		// The enemy must be in allCreatures, since the turn is chosen by its index there.
		GameSession.instance.AdvanceToTurn(GameSession.instance.allCreatures.IndexOf(enemy));
		GameHarness.RunUntil(() => GameSession.instance.turnCreature != enemy, 30f);
	}

	public static void Hit(Creature target, int amount, Creature source)
	{
		target.TakeDamage(new DamageData(amount, source, target, CreatureColor.None, false));
	}

	public static float Distance(Tile a, Tile b)
	{
		// This is distance between world positions, not a step count; the tests compare it with
		// aggroDistance and unaggroDistance.
		return Vector3.Distance(a.GetWorldPosition(), b.GetWorldPosition());
	}

	// A creature standing on the tile, alive, of that team
	public static Creature Body(string team, Tile tile)
	{
		// Only the tile is told of the creature; the creature's own tile is left unset.
		Creature creature = new GameObject(team).AddComponent<Creature>();
		creature.teamID = team;
		tile.occupier = creature;
		return creature;
	}

	// A board from rows of text, the first row highest: # wall, . floor, D door, o prop
	public static Board Grid(params string[] rows)
	{
		Board board = new GameObject("Board").AddComponent<Board>();
		for (int r = 0; r < rows.Length; r++)
		{
			for (int x = 0; x < rows[r].Length; x++)
			{
				char c = rows[r][x];
				// The row index is flipped so that row 0 of the text gets the highest y.
				Tile tile = new Tile(new Vector2Int(x, rows.Length - 1 - r), c == '#' ? TileType.Wall : c == 'D' ? TileType.Door : TileType.Flat);
				tile.isProp = c == 'o';
				board[x, tile.position.y] = tile;
			}
		}
		// Tiles are connected only once all of them are placed, so every neighbour exists.
		board.ConnectTiles();
		return board;
	}
}
