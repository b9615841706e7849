using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugToolsTests
{
	// Keys 1-5 equip the testers' items and generated guns on player 1; the scene's BakeTester has
	// baked its test floor and SHTest lights it; the context-menu CheckOccupied marks occupied tiles for a
	// second; TestRequest shows a test leaderboard.
	[Fact]
	public void DebugKeysBakeShAndContextMenuTools()
	{
		GameHarness.StartGame(1);
		Player player = GameSession.instance.players[0];
		CreatureGun gun = player.creature.creatureGun;
		GunTesterDeleteMe guns = GameHarness.Live<GunTesterDeleteMe>();
		int statPoints = player.statPoints, revives = player.revives;
		// Each key is checked right after it is pressed, since keys 3 and 5 replace the gun that
		// key 1 equipped.
		GameHarness.Key(KeyCode.Alpha1);
		Assert.Equal(statPoints + 1, player.statPoints);
		Assert.Same(guns.guns[0], gun.currentGunItem);
		GameHarness.Key(KeyCode.Alpha2);
		Assert.Equal(revives + 1, player.revives);
		GameHarness.Key(KeyCode.Alpha3);
		Assert.Same(guns.guns[2], gun.currentGunItem);
		GameHarness.Key(KeyCode.Alpha4);
		Assert.Equal("CloakAbility", player.creature.creatureItem.item.abilityID);
		GameHarness.Key(KeyCode.Alpha5);
		Assert.Same(guns.guns[4], gun.currentGunItem);
		Assert.Equal(guns.guns[4].gun.gunColor, player.creature.damageColor);
		Assert.StartsWith(guns.guns[4].gun.gunType.ToString(), gun.currentGunModel.name);

		SHTest sh = GameHarness.Live<SHTest>();
		Color[] baked = sh.bakingGroup.meshFilters[0].mesh.colors;
		Assert.All(baked, c => Assert.Equal(0.4591f, c.r, 3));
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		sh.shObject.renderers[0].GetPropertyBlock(block);
		Assert.True(block.GetFloatArray("SHr")[0] > 0 && block.GetFloatArray("SHr")[1] < 0);

		// Counted before CheckOccupied, which places one sphere per occupied tile.
		int occupied = GameSession.instance.currentBoard.allTiles.Sum(column => column.tiles.Count(t => t.occupier != null));
		GameSession.instance.CheckOccupied();
		List<GameObject> dots = StandIn.LiveObjects().Where(go => go.name == "Sphere").ToList();
		Assert.Equal(occupied, dots.Count);
		Assert.Contains(dots, d => d.transform.position == player.creature.currentTile.GetWorldPosition());
		// The spheres last about a second; 1.1 s leaves a margin.
		GameHarness.Wait(1.1f);
		Assert.DoesNotContain(StandIn.LiveObjects(), go => go.name == "Sphere");

		LeaderboardManager boards = GameHarness.Live<LeaderboardManager>();
		boards.TestSubmit();
		boards.TestRequest();
		// The test request fills the first three entries; the fourth stays hidden.
		Assert.All(boards.globalFloorsList.Take(3), e => Assert.True(e.gameObject.activeSelf && e.score.text == "12345" && e.rank.text == "1"));
		Assert.Equal("Player01, Player02, Player03, Player04", boards.globalFloorsList[0].username.text);
		Assert.False(boards.globalFloorsList[3].gameObject.activeSelf);
		Assert.Empty(GameHarness.Errors());
	}

	// Vertex baking for a mesh and lights placed by hand: a light adds its colour by distance and facing, up
	// to its range; lights add up; an inactive light adds nothing; ResetMeshes clears the last bake. The
	// spherical harmonics sum each light's colour at the sample point from its direction.
	[Fact]
	public void VertexBakingAndSphericalHarmonicsForPlacedLights()
	{
		GameHarness.StartGame(1);
		GameObject root = new GameObject("Placed");
		Mesh mesh = new Mesh();
		// Vertices 0 and 1 share a point with opposite normals, so only their facing differs.
		// Vertex 2 is 10 units out, past both ranges of 4.
		mesh.vertices = new Vector3[] { Vector3.zero, Vector3.zero, new Vector3(10, 0, 0) };
		mesh.normals = new Vector3[] { Vector3.up, new Vector3(0, -1, 0), Vector3.up };
		GameObject meshObject = new GameObject("Mesh", typeof(MeshFilter));
		meshObject.GetComponent<MeshFilter>().sharedMesh = mesh;
		// White sits 2 above the origin with ambient 0.2; red sits 1 below with intensity 2.
		VertexLight white = Light(root, new Vector3(0, 2, 0), Color.white, 1f, 0.2f);
		Light(root, new Vector3(0, -1, 0), Color.red, 2f, 0f);
		VertexBakingGroup group = root.AddComponent<VertexBakingGroup>();
		group.meshFilterTransforms = new List<Transform> { meshObject.transform };
		group.vertexLightTransforms = new List<Transform> { root.transform };

		// Two bakes: the second shows that ResetMeshes keeps colours from doubling. It also shows
		// that the inactive green light added after the first bake adds nothing.
		for (int bake = 0; bake < 2; bake++)
		{
			group.ResetMeshes();
			for (var routine = group.BakeGroup(); routine.MoveNext();) { }
			Color[] colors = meshObject.GetComponent<MeshFilter>().mesh.colors;
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), colors[0]);   // white from above: (1 - 2/4) facing it
			Assert.Equal(new Color(1.6f, 0.1f, 0.1f, 1.6f), colors[1]);   // white from behind: ambient / 2; red: (1 - 1/4) * 2
			Assert.Equal(Color.clear, colors[2]);                          // out of both ranges
			Light(root, Vector3.zero, Color.green, 5f, 1f).gameObject.SetActive(false);
		}

		// Drops the inactive green light so only white and red feed the harmonics.
		group.vertexLights.RemoveAll(l => !l.gameObject.activeSelf);
		SphericalHarmonicsObject sh = new GameObject("Probe", typeof(SphericalHarmonicsObject)).GetComponent<SphericalHarmonicsObject>();
		sh.samplePoint = sh.transform;
		// At y = 1, white is 1 away: 1 - 1/4 = 0.75. Red is 2 away: (1 - 2/4) * 2 = 1.
		sh.samplePoint.position = new Vector3(0, 1, 0);
		sh.renderers = new List<Renderer> { meshObject.AddComponent<MeshRenderer>() };
		sh.UpdateSphericalHarmonics(group);
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		sh.renderers[0].GetPropertyBlock(block);
		float[] r = block.GetFloatArray("SHr"), g = block.GetFloatArray("SHg");
		Assert.Equal(1.75f / 0.75f, r[0] / g[0], 3);                       // red: white 0.75 + red 1; green: white 0.75
		Assert.True(g[1] < 0 && r[1] > 0 && g[3] == 0);                     // green only from above; red mostly from below
		// The sample point is 1 from white, which is now past its range, so green gets nothing.
		white.range = 0.5f;
		sh.UpdateSphericalHarmonics(group);
		sh.renderers[0].GetPropertyBlock(block);
		Assert.Equal(0f, block.GetFloatArray("SHg")[0]);
	}

	/// <summary>
	/// Every light gets range 4, the figure used in the expected colours.
	/// </summary>
	static VertexLight Light(GameObject parent, Vector3 position, Color color, float intensity, float ambient)
	{
		VertexLight light = new GameObject("Light", typeof(VertexLight)).GetComponent<VertexLight>();
		light.transform.SetParent(parent.transform);
		light.transform.position = position;
		light.color = color;
		light.intensity = intensity;
		light.range = 4f;
		light.ambient = ambient;
		return light;
	}
}
