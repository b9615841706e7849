/*
 * Tests that the game's visual scripts change what is drawn from frame to frame, and that the fog
 * of war follows which rooms are revealed. Three helpers carry the checks: Changes compares a
 * sampled value before and after some frames, Sometime polls a condition while frames run, and All
 * collects one component of a type from each live object. The first test walks from the menu boot
 * through the story screens to the first floor, then drives a shot and a camera snap; the second
 * starts straight on a floor.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
	/// <summary>
	/// True when the value read after the frames is not Equals to the one read before; an unchanged
	/// value or one that loops back to the same reading in that span gives false.
	/// </summary>
	static bool Changes<T>(Func<T> sample, int frames = 3)
	{
		T before = sample();
		GameHarness.Frames(frames);
		return !before.Equals(sample());
	}

	/// <summary>
	/// Checks the condition up to seconds * 30 times, running one frame after each failed check;
	/// for 3 seconds that is 90 checks, and false comes back only if none passes.
	/// </summary>
	static bool Sometime(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 30; i++, StandIn.RunFrame()) if (condition()) return true;
		return false;
	}

	static T[] All<T>() where T : Component
	{
		// GetComponent gives at most one T per object, so an object holding two is counted once.
		return StandIn.LiveObjects().Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
	}

	// The visual scripts' Update loops and coroutines move, light, tint and fade things over frames,
	// in the menu and on the first floor.
	[Fact]
	public void VisualScriptsAnimateTheMenuAndTheFloor()
	{
		GameHarness.Boot();
		BackgroundAnimation background = GameHarness.Live<BackgroundAnimation>();
		Assert.True(Changes(() => background.layers[1].localScale));
		GameHarness.Key(KeyCode.Alpha1);
		GameHarness.Key(KeyCode.Alpha2);
		GameHarness.Key(KeyCode.Space);
		StoryManager story = GameHarness.Live<StoryManager>();
		// Polling is needed because the fade and the first prologue mask come some frames after
		// the key presses, not on the same frame.
		Assert.True(Sometime(() => story.backgroundCanvas.alpha < 1f, 3f));
		Assert.True(Sometime(() => story.prologueMasks[0].sprite != null, 3f));
		GameHarness.Key(KeyCode.Space);
		GameHarness.RunUntil(() => GameSession.instance != null && GameSession.instance.turnCreature != null, 60f);
		GameSession session = GameSession.instance;

		// elevator rising with its hologram, teleporter pad scrolling and pulsing, the turn creature's ring
		ElevatorRoom elevator = session.boardSpawner.startingElevatorObject.GetComponent<ElevatorRoom>();
		Assert.True(elevator.heightObject.localPosition.y < 0 && elevator.doors.activeSelf);
		HologramAnimation hologram = GameHarness.Live<HologramAnimation>();
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		Assert.True(Changes(() => hologram.transform.rotation));
		Assert.True(Changes(() => { hologram.hologramRenderer.GetPropertyBlock(block); return block.GetColor("_TintColor"); }, 10));
		UVScroll scroll = GameHarness.Live<UVScroll>();
		float offset = scroll.theRenderer.material.mainTextureOffset.y;
		GameHarness.Frames(3);
		Assert.Equal(offset + 0.05f, scroll.theRenderer.material.mainTextureOffset.y, 4);
		LightObject glow = GameHarness.Live<LightObject>();
		Assert.True(Changes(() => glow.lights[0].intensity));
		// The pulse is expected to stay inside its base intensity plus pulseModifier, never below
		// the base.
		Assert.InRange(glow.lights[0].intensity, glow.intensity, glow.intensity + glow.pulseModifier);
		CreatureRing ring = session.turnCreature.creatureRing;
		Assert.Equal(Vector3.one, ring.ringTransform.localScale);
		Assert.True(Changes(() => ring.ringTransform.rotation));
		// Only the turn creature's ring is shown at full scale; the other player's is expected to
		// be shrunk to zero.
		Assert.Equal(Vector3.zero, session.players[1].creature.creatureRing.ringTransform.localScale);
		GameHarness.Wait(4.2f);
		Assert.True(elevator.heightObject.localPosition.y == 0 && !elevator.doors.activeSelf);

		// a door opens and closes; props sway and hover
		DoorObject door = GameHarness.Live<DoorObject>();
		door.OpenClose();
		GameHarness.Frames(7);
		Assert.Equal(0.75f, door.door1.localPosition.x, 3);
		Assert.Equal(-0.75f, door.door2.localPosition.x, 3);
		GameHarness.Wait(1.3f);
		Assert.Equal(0f, door.door1.localPosition.x, 3);
		GameObject cable = UnityEngine.Object.Instantiate(session.propSpawner.wallPropPrefabGroups[0].propPrefabs[1].prefab);
		GameObject drone = UnityEngine.Object.Instantiate(session.propSpawner.floorPropPrefabGroups[0].propPrefabs[2].prefab);
		GameHarness.Frames(1);
		Assert.True(Changes(() => cable.transform.GetChild(1).localRotation));
		Assert.True(Changes(() => drone.transform.GetChild(1).localPosition));

		// a shot at the other player: its line shrinks and fades, its particles take the shooter's colour, the damage number rises and fades
		Color tint = ParticleTinter.instance.particleColors[(int)session.turnCreature.damageColor];
		DebugUIManager ui = GameHarness.Live<DebugUIManager>();
		ui.PressAbility("GunAbility");
		Vector2Int toOther = session.players[1].creature.currentTile.position - session.turnCreature.currentTile.position;
		// The x difference is tested first, so (-2, 1) aims West and (0, 3) aims North; an offset
		// on both axes picks the horizontal direction.
		ui.PressDPad((int)(toOther.x > 0 ? Direction.East : toOther.x < 0 ? Direction.West : toOther.y > 0 ? Direction.North : Direction.South));
		ui.PressConfirm();
		GameHarness.RunUntil(() => All<LineRendererAnimator>().Length > 0, 1f);
		LineRenderer line = All<LineRendererAnimator>()[0].lineRenderer;
		Assert.True(Changes(() => line.startWidth) && Changes(() => line.startColor.a));
		// Only spawned particle systems, whose names end in "(Clone)", are checked, so particles
		// placed in the scene don't count.
		Assert.All(All<ParticleSystem>().Where(p => p.name.EndsWith("(Clone)")), p => Assert.Equal(tint, p.startColor));
		DamageSlider number = All<DamageSlider>().Single();
		Assert.StartsWith("-", number.damageText.text);
		Assert.True(Changes(() => number.damageFader.alpha) && Changes(() => number.damageSpacer.minHeight));
		GameHarness.Wait(1.5f);
		Assert.Empty(All<DamageSlider>());
		Assert.Empty(All<LineRendererAnimator>());

		// the camera follows the turn creature
		Vector3 target = session.turnCreature.transform.position;
		GameCamera.instance.SnapTo(target + new Vector3(4, 0, 4));
		GameHarness.Wait(1f);
		// Height is dropped from the target because the pivot is compared on the y = 0 plane.
		Assert.True(Vector3.Distance(GameCamera.instance.pivot.position, new Vector3(target.x, 0, target.z)) < 0.1f);
		Assert.Empty(GameHarness.Errors());
	}

	// Fog: the texture clears the revealed rooms and keeps the fog colour elsewhere; the fog mesh covers
	// exactly the wall tiles inside the rooms' bounds; a room revealed later fades its fog out, hidden again
	// its fog comes back.
	[Fact]
	public void FogTextureAndMeshFollowReveals()
	{
		GameHarness.StartGame(1);
		Board board = GameSession.instance.currentBoard;
		FogOfWar fog = FogOfWar.instance;
		Room first = board.rooms[0], other = board.rooms.First(r => !r.discovered);
		// A room's fog object is found by its name and by a local position equal to the room's min
		// corner.
		Func<Room, GameObject> roomFog = r => StandIn.LiveObjects().First(go => go.name == "RoomFog(Clone)" && go.transform.localPosition == new Vector3(r.min.x, 0, r.min.y));
		Assert.Equal(0f, fog.fogTexture.GetPixel(first.center.x, first.center.y).a);
		Assert.Equal(fog.fogColor, fog.fogTexture.GetPixel(other.center.x, other.center.y));
		Assert.False(roomFog(first).activeSelf);
		Assert.True(roomFog(other).activeSelf);

		Vector3[] verts = FogOfWarMesh.instance.meshFilter.mesh.vertices;
		// Room max is inclusive, hence the + 1 to give exclusive bounds for the wall count below.
		int minX = board.rooms.Min(r => r.min.x), minY = board.rooms.Min(r => r.min.y), maxX = board.rooms.Max(r => r.max.x) + 1, maxY = board.rooms.Max(r => r.max.y) + 1;
		int covered = 0;
		// The first twelve vertices are not counted. From there each group of four is one quad:
		// vertex q gives its left edge and row, and vertex q + 2 its right edge and the row above,
		// so each quad is one row of tiles.
		for (int q = 12; q < verts.Length; q += 4)
		{
			int y = (int)verts[q].z;
			Assert.Equal(y + 1, (int)verts[q + 2].z);
			for (int x = (int)verts[q].x; x < (int)verts[q + 2].x; x++, covered++) Assert.Equal(TileType.Wall, board[x, y].type);
		}
		int walls = 0;
		for (int x = minX; x < maxX; x++) for (int y = minY; y < maxY; y++) if (board[x, y].type == TileType.Wall) walls++;
		// Every counted tile is a wall and the count matches the walls in the rooms' bounds.
		Assert.Equal(walls, covered);

		// The texture clears at once, but the room's fog mesh fades.
		other.SetDiscovered(true, false);
		Assert.Equal(0f, fog.fogTexture.GetPixel(other.center.x, other.center.y).a);
		Material material = roomFog(other).GetComponent<Renderer>().material;
		GameHarness.Frames(30);
		// After 30 frames the fade is expected partway through, with _RevealAmount between 0.3 and
		// 0.5.
		Assert.InRange(material.GetFloat("_RevealAmount"), 0.3f, 0.5f);
		GameHarness.Wait(2f);
		Assert.False(roomFog(other).activeSelf);
		// Hiding the room again restores the fog colour and shows its fog object at once, with no
		// wait.
		other.SetDiscovered(false, false);
		Assert.Equal(fog.fogColor, fog.fogTexture.GetPixel(other.center.x, other.center.y));
		Assert.True(roomFog(other).activeSelf);
	}
}
