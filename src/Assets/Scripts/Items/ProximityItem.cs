/*
 * Checks a list of board positions for occupiers and destroys its own GameObject when any is
 * occupied and destroyOnActivate is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityItem : MonoBehaviour {
	public Tile currentTile;
	List<Tile> allTiles;
	public List<Vector2Int> affectedPositions;
	public string effectID;
	public bool destroyOnActivate;
	public int lifetime;
	public Creature sourceCreature;
	public float statMultiplier;

	public void Activate() {
		bool proximity_twitch = false;
		// Each position must hold a tile, since occupier is read without a null check; scanning
		// continues past the first hit.
		for (int i = 0; i < affectedPositions.Count; i++) {
			Vector2Int tile_position = affectedPositions [i];
			Tile affected_tile = GameSession.instance.currentBoard [tile_position.x, tile_position.y];
			if (affected_tile.occupier != null) {
				proximity_twitch = true;
			}
		}
		if (proximity_twitch && destroyOnActivate) {
			DestroyItem ();
		}
	}

	public void DestroyItem() {
		UnityEngine.MonoBehaviour.Destroy (gameObject);
	}
}
