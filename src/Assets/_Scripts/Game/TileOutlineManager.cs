using UnityEngine;
using System.Collections.Generic;

public class TileOutlineManager : MonoBehaviour
{
	public static TileOutlineManager instance;

	public GameObject tileOutlinePrefab;	// a tile the ability will hit
	public GameObject rangeOutlinePrefab;	// a tile within the ability's reach

	public List<GameObject> tileOutlines;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// outlines last until the action they were drawn for ends or is cancelled
		GameSession.instance.ActionComplete += OnActionComplete;
		PlayerActionManager.instance.PlayerCancel += OnPlayerCancel;
	}

	public void HighlightTiles(List<AffectedTileHit> tiles)
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].tile != null)
			{
				AddOutline(tileOutlinePrefab, tiles[i].tile);
			}
		}
	}

	// outlines the tiles a location can be picked from: walkable, discovered, in the center's room group, within Manhattan range
	public void OutlineRange(Vector2Int center, int range)
	{
		Board board = GameSession.instance.currentBoard;
		RoomGroup centerGroup = board[center.x, center.y].sourceRoom.roomGroup;
		List<Tile> tiles = board.GetTilesInRadius(center, range, true);
		for (int i = 0; i < tiles.Count; i++)
		{
			Tile tile = tiles[i];
			if (tile.type != TileType.Wall && tile.type != TileType.Door && board.TileIsDiscovered(tile) && tile.sourceRoom.roomGroup == centerGroup)
			{
				AddOutline(rangeOutlinePrefab, tile);
			}
		}
	}

	public void ResetHighlightedTiles()
	{
		for (int i = 0; i < tileOutlines.Count; i++)
		{
			Destroy(tileOutlines[i]);
		}
		tileOutlines.Clear();
	}

	public void ResetAllTiles()
	{
		ResetHighlightedTiles();
	}

	void AddOutline(GameObject prefab, Tile tile)
	{
		GameObject outline = Instantiate(prefab, tile.GetWorldPosition(), Quaternion.identity);
		outline.transform.parent = transform;
		tileOutlines.Add(outline);
	}

	void OnActionComplete(Creature creature)
	{
		ResetAllTiles();
	}

	void OnPlayerCancel(int playerIndex)
	{
		ResetAllTiles();
	}
}
