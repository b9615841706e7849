/*
 * Finds a shortest path from the query's start tile to its target over cardinal connections, where
 * each step costs 1. Each tile's distance and predecessor are stored when it is first reached and
 * never lowered afterwards. That gives shortest distances because all steps cost the same.
 * Pathfind returns null when the target cannot be reached.
 */
using System.Collections.Generic;

public static class PFSolverDijkstra
{
	public static PFPath Pathfind (PathQuery query)
	{
		Dictionary<Tile, int> distances = new Dictionary<Tile, int>();
		Dictionary<Tile, Tile> previous = new Dictionary<Tile, Tile>();
		List<Tile> open = new List<Tile>();

		distances[query.startTile] = 0;
		open.Add(query.startTile);

		while (open.Count > 0)
		{
			int nearest = 0;
			for (int i = 1; i < open.Count; i++)
			{
				if (distances[open[i]] < distances[open[nearest]])
				{
					nearest = i;
				}
			}

			Tile tile = open[nearest];
			int distance = distances[tile];
			open.RemoveAt(nearest);

			if (tile == query.targetTile)
			{
				PFPath path = new PFPath();
				path.distance = distance;
				// The walk back stops before the start tile, so the start is left out of the path.
				// A target equal to the start gives an empty path with distance 0.
				for (Tile step = tile; step != query.startTile; step = previous[step])
				{
					path.tiles.Insert(0, step);
				}
				return path;
			}

			for (int i = 0; i < tile.cardinalConnections.Count; i++)
			{
				Tile next = tile.cardinalConnections[i].connectedTile;
				// a door is only crossed straight through, never left for the door beside it
				if (!IsPassable(query, next) || (tile.type == TileType.Door && next.type == TileType.Door))
				{
					continue;
				}

				int nextDistance = distance + 1;
				if (!distances.ContainsKey(next))
				{
					distances[next] = nextDistance;
					previous[next] = tile;
					open.Add(next);
				}
			}
		}

		return null;
	}

	static bool IsPassable (PathQuery query, Tile tile)
	{
		// movementTerrain is a set of TileType flags, so a tile is enterable when its type shares
		// a bit with it.
		if ((tile.type & query.movementTerrain) == 0 || tile.isProp)
		{
			return false;
		}

		Creature occupier = tile.occupier;
		// The target tile is never blocked by its occupier, so a path can end on a creature.
		if (!query.creatureBlocking || tile == query.targetTile || occupier == null)
		{
			return true;
		}

		// An occupied tile passes only when its occupier is dead and dead creatures are not set to
		// block.
		return occupier.dead && !query.deadCreatureBlocking;
	}
}
