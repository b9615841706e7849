using System.Collections.Generic;

public static class PFSolverDijkstra
{
	public static PFPath Pathfind (PathQuery query)
	{
		Dictionary<Tile, int> distances = new Dictionary<Tile, int>();
		Dictionary<Tile, Tile> previous = new Dictionary<Tile, Tile>();
		PriorityQueue<Tile, int> open = new PriorityQueue<Tile, int>();

		distances[query.startTile] = 0;
		open.Enqueue(query.startTile, 0);

		while (open.TryDequeue(out Tile tile, out int distance))
		{
			if (tile == query.targetTile)
			{
				PFPath path = new PFPath();
				path.distance = distance;
				for (Tile step = tile; step != query.startTile; step = previous[step])
				{
					path.tiles.Insert(0, step);
				}
				return path;
			}

			if (distance > distances[tile])
			{
				continue;
			}

			foreach (TileConnection connection in tile.cardinalConnections)
			{
				Tile next = connection.connectedTile;
				// a door is only crossed straight through, never left for the door beside it
				if (!IsPassable(query, next) || (tile.type == TileType.Door && next.type == TileType.Door))
				{
					continue;
				}

				int nextDistance = distance + 1;
				if (!distances.ContainsKey(next) || nextDistance < distances[next])
				{
					distances[next] = nextDistance;
					previous[next] = tile;
					open.Enqueue(next, nextDistance);
				}
			}
		}

		return null;
	}

	static bool IsPassable (PathQuery query, Tile tile)
	{
		if ((tile.type & query.movementTerrain) == 0 || tile.isProp)
		{
			return false;
		}

		Creature occupier = tile.occupier;
		if (!query.creatureBlocking || tile == query.targetTile || occupier == null || occupier.teamID == query.teamID)
		{
			return true;
		}

		return occupier.dead && !query.deadCreatureBlocking;
	}
}
