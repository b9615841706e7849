/// <summary>
/// Bundles the inputs of one pathfinding search: the board, start and target tiles, the terrain
/// flags the mover may enter, and whether live or dead occupiers block. teamID is stored as given.
/// </summary>
public class PathQuery
{
	public Board board;
	public Tile startTile;
	public Tile targetTile;
	public TileType movementTerrain;
	public bool creatureBlocking;
	public bool deadCreatureBlocking;
	public string teamID;

	public PathQuery (Board board, Tile startTile, Tile targetTile, TileType movementTerrain, bool creatureBlocking, bool deadCreatureBlocking, string teamID)
	{
		this.board = board;
		this.startTile = startTile;
		this.targetTile = targetTile;
		this.movementTerrain = movementTerrain;
		this.creatureBlocking = creatureBlocking;
		this.deadCreatureBlocking = deadCreatureBlocking;
		this.teamID = teamID;
	}
}
