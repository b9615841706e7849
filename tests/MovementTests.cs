/*
 * The tests check moving a player with the d-pad: building a path one press at a time, where it
 * may and may not go, what it costs in moves, and what a confirmed walk through a door does. The
 * first test uses the real floor of seed 0, reached through the debug UI. The second test mostly
 * uses a 9 by 9 arena laid over the board, so tiles can be named by position. Before its door
 * checks, it puts the real board back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MovementTests
{
	/// <summary>
	/// An enemy counts as warned when a live health UI for that creature is showing its eye object.
	/// </summary>
	static bool Warned(Creature enemy)
	{
		return StandIn.LiveObjects().Select(go => go.GetComponent<CreatureHealthUI>()).Any(ui => ui != null && ui.creature == enemy && ui.eyeObject != null && ui.eyeObject.activeSelf);
	}

	[Fact]
	public void APathOnTheDPadWalksThroughADoorDiscoversTheRoomAndAggroesItsEnemies()
	{
		GameHarness.StartGame(2, 0);
		GameHarness.Wait(4.5f);
		GameSession session = GameSession.instance;
		Board board = session.currentBoard;
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		CreatureMover mover = CreatureMover.instance;
		Creature p1 = session.players[0].creature;
		// a door out of the known rooms into a room with enemies; the player stands two tiles before it
		Door door = board.doors.First(d => d.sourceRoom.discovered && !d.targetRoom.discovered
			&& session.GetCreatureTeam("Enemies").Any(e => e.currentTile.sourceRoom.roomGroup == d.targetRoom.roomGroup));
		Vector2Int step = Tile.DirectionToOffset(door.direction);
		// The player starts two tiles before the door, so the first two presses reach the door
		// itself.
		p1.TeleportTo(board[door.position.x - 2 * step.x, door.position.y - 2 * step.y]);
		Tile beyond = board[door.position.x + step.x, door.position.y + step.y];

		ui.PressMove();
		ui.PressDPad((int)door.direction);
		// The third press adds no tile, because the path already ends on the door into an unknown
		// room.
		ui.PressDPad((int)door.direction);
		ui.PressDPad((int)door.direction);
		// The list starts with the player's own tile, so the door is at index 2.
		Assert.Equal(3, mover.tileList.Count);
		Assert.Same(door, mover.tileList[2]);
		Assert.Equal(3, mover.arrowObjects.Count);
		// The enemies are collected while the path is only a preview, so the test can later check
		// that confirming turns this warning into aggro.
		Creature[] warned = session.GetCreatureTeam("Enemies").Where(Warned).ToArray();
		Assert.NotEmpty(warned);

		ui.PressConfirm();
		float doorOpened = 0f;
		// The largest door offset seen during the walk is kept, so the test checks that the door
		// opened at some point, not where it rests at the end.
		GameHarness.RunUntil(() => { doorOpened = System.Math.Max(doorOpened, door.doorObject.door1.localPosition.x); return !p1.isMoving; }, 10f);
		Assert.Same(beyond, p1.currentTile);
		Assert.Same(p1, beyond.occupier);
		Assert.True(p1.transform.position == beyond.GetWorldPosition());
		Assert.True(doorOpened > 0.5f);
		Assert.True(door.targetRoom.discovered && door.targetRoom.roomGroup.rooms.All(r => r.discovered));
		// The fog texture is indexed by tile position, and an alpha of 0 means the tile beyond the
		// door is uncovered.
		Assert.Equal(0f, FogOfWar.instance.fogTexture.GetPixel(beyond.position.x, beyond.position.y).a);
		Assert.Empty(mover.arrowObjects);
		Assert.All(warned, e => Assert.True(e.aggroed && e.GetComponent<AI>().knownPlayerCreatures.Contains(p1)));
		Assert.Same(p1, session.turnCreature);
		// The walk used one of the player's two actions, and the turn stays with the same player.
		Assert.Equal(1, p1.actionsLeft);
		Assert.Empty(GameHarness.Errors());
	}

	[Fact]
	public void PathsKeepToTheMoveDistanceAvoidBlockedTilesAndStopAtDoorsIntoUnknownRooms()
	{
		GameHarness.StartGame(2);
		GameSession session = GameSession.instance;
		Board real = session.currentBoard;
		CreatureMover mover = CreatureMover.instance;
		Creature p1 = session.players[0].creature, p2 = session.players[1].creature;
		Creature enemy = session.GetCreatureTeam("Enemies")[0];
		Board arena = GameHarness.OpenArena(9);
		p1.TeleportTo(arena[1, 1]);

		// seven moves (Speed 4 + 3); never back onto the path; a step back shortens it
		Assert.Equal(7, p1.GetMoveDistance());
		mover.StartMoving(p1);
		// Each East press fills one of the seven moves, so an eighth press is refused.
		for (int i = 0; i < 7; i++) Assert.True(mover.AddMove(Direction.East));
		Assert.False(mover.AddMove(Direction.East));
		mover.CancelMoving();
		mover.StartMoving(p1);
		Assert.True(mover.AddMove(Direction.East) && mover.AddMove(Direction.North) && mover.AddMove(Direction.West));
		Assert.False(mover.AddMove(Direction.South));
		// East leads from (1,2) back to (2,2), the previous tile; this drops (1,2) from the path
		// and returns false, so the path is three tiles.
		Assert.False(mover.AddMove(Direction.East));
		Assert.Equal(new[] { arena[1, 1], arena[2, 1], arena[2, 2] }, mover.tileList);
		mover.CancelMoving();

		// obstacles, walls and enemies block; a teammate can be walked past but not stood on
		arena[2, 1].type = TileType.Item;
		arena[1, 2].type = TileType.Wall;
		mover.StartMoving(p1);
		Assert.False(mover.AddMove(Direction.East));
		Assert.False(mover.AddMove(Direction.North));
		arena[1, 2].type = TileType.Flat;
		enemy.TeleportTo(arena[1, 3]);
		p2.TeleportTo(arena[1, 2]);
		// The step onto the teammate's tile is allowed, but going further north onto the enemy is
		// refused.
		Assert.True(mover.AddMove(Direction.North));
		Assert.False(mover.AddMove(Direction.North));
		// The path may not end on the teammate, so confirming fails until it turns east to (2,2).
		Assert.False(mover.ConfirmMoving());
		Assert.True(mover.AddMove(Direction.East));
		Assert.True(mover.ConfirmMoving());
		GameHarness.RunUntil(() => !p1.isMoving, 5f);
		Assert.Same(arena[2, 2], p1.currentTile);

		// a door into an unknown room ends the path on the door; into a known room it takes the door and the tile beyond, free
		session.currentBoard = real;
		Door door = real.doors.First(d => d.sourceRoom.discovered && !d.targetRoom.discovered);
		Vector2Int step = Tile.DirectionToOffset(door.direction);
		p1.TeleportTo(real[door.position.x - step.x, door.position.y - step.y]);
		mover.StartMoving(p1);
		Assert.True(mover.AddMove(door.direction));
		Assert.True(mover.isDiscovering);
		Assert.False(mover.AddMove(door.direction));
		Assert.Equal(2, mover.tileList.Count);
		// Stepping onto the door used one move.
		Assert.Equal(p1.GetMoveDistance() - 1, mover.movesRemaining);
		mover.CancelMoving();

		door.targetRoom.discovered = true;
		mover.StartMoving(p1);
		Assert.True(mover.AddMove(door.direction));
		// The first tile, the player's own, is skipped; one press adds both the door and the tile
		// beyond it.
		Assert.Equal(new[] { door, real[door.position.x + step.x, door.position.y + step.y] }, mover.tileList.Skip(1));
		Assert.False(mover.isDiscovering);
		Assert.Equal(p1.GetMoveDistance() - 1, mover.movesRemaining);
		mover.CancelMoving();
	}
}
