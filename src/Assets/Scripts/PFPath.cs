using System.Collections.Generic;

public class PFPath
{
	// the steps after the start tile, in order; the last one is the target tile
	public List<Tile> tiles = new List<Tile>();
	public int distance;

	public int GetNumberOfDoors (int maxTiles)
	{
		int doors = 0;
		for (int i = 0; i < maxTiles && i < tiles.Count; i++)
		{
			if (tiles[i].type == TileType.Door)
			{
				doors++;
			}
		}
		return doors;
	}
}
