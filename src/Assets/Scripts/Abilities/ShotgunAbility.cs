using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
public class ShotgunAbility : DamageAbility {
	public ShotgunAbility() : base() {

	}

	public override List<AffectedTileHit> GetAffectedTiles(Vector2Int position, Direction direction, int range) {
		List<AffectedTileHit> affected_tiles = new List<AffectedTileHit> ();

		//make sure to abort if there is no area actively shown
		if (direction == Direction.None) {
			// With a target location the cone faces north; without one and no direction, nothing
			// is hit.
			if (useLocation) {
				direction = Direction.North;
			} else {
				return affected_tiles;
			}
		}

		if (direction == Direction.Center && useLocation) {
			direction = Direction.North;
		}

		//get a range of integers that indicates splash areas

		Vector2Int offset_vector = new Vector2Int ();
		Vector2Int affected_tile_position;
		Tile affected_tile;

		// Location-based use reaches one tile; otherwise range plus extraRange.
		int longest_range = 1;
		if (!useLocation) {
			longest_range = range + extraRange;
		}
		for (int i = -1; i <= 1; i++) {
			// Side rows reach (longest_range - 1) / 2 + 1 tiles, the centre row longest_range / 2
			// + 1; range 4 gives sides 2, centre 3.
			int count_end = (longest_range - 1) / 2 + 2;
			if (i == 0) {
				count_end = longest_range / 2 + 2;
			}
			for (int j = 1; j < count_end; j++) {
				//diagonals need additional rotations
				if (Tile.IsDirectionDiagonal (direction)) {
					if (i == -1) {
						// Side rows sit one step off the diagonal centre line (j, j).
						offset_vector = RotateTilePositionTo (new Vector2Int (j - 1, j), direction);
					} else if (i == 0) {
						offset_vector = RotateTilePositionTo (new Vector2Int (j , j), direction);
					} else if (i == 1) {
						offset_vector = RotateTilePositionTo (new Vector2Int (j, j - 1), direction);
					}
				} else {
					offset_vector = RotateTilePositionTo (new Vector2Int(i, j), direction);
				}
				affected_tile_position = new Vector2Int (position.x + offset_vector.x, position.y + offset_vector.y);
				affected_tile = GameSession.instance.currentBoard [affected_tile_position.x, affected_tile_position.y];
				bool affected_tile_hit = true;
				//prevent shooting through the wall
				if (affected_tile == null) {
					affected_tile_hit = false;
				} else {
					// Non-flat tiles block unless they hold a barrel, so barrels can still be hit.
					if (affected_tile.type != TileType.Flat && !ExplosiveBarrelManager.instance.barrels.ContainsKey (affected_tile.position)) {
						affected_tile_hit = false;
					}
					//prevent walls outside of the screen from blocking the shotgun
					//this fix prevents normal walls, ignoring barrels which have mini-rooms
					if (affected_tile.sourceRoom == null) {
						affected_tile_hit = false;
					} else if (!affected_tile.sourceRoom.discovered) {
						//tiles of undiscovered rooms are not hit
						affected_tile_hit = false;
					}
				}
				//add tile to effect list
				if (affected_tile_hit) {
					// Centre row takes full damage, side rows 60% splash.
					affected_tiles.Add (new AffectedTileHit(affected_tile, new AffectedTilePosition(affected_tile_position, (i == 0) ? 1f : .6f), false));
					// Stops this row at the first occupied tile unless the ability penetrates.
					if (affected_tile.occupier != null && !penetrating) {
						//only allow the first unit to be blasted
						break;
					}
				} else {
					//stop outward creep if the tile was invalid
					//this fixed random corner tiles being hit
					break;
				}
			}
		}

		return affected_tiles;
	}
}
