/// <summary>
/// Links a neighbouring tile with a Direction.
/// </summary>
public struct TileConnection
{
    public Direction direction;
    public Tile connectedTile;

    public TileConnection(Direction newDirection, Tile newConnectedTile)
    {
        direction = newDirection;
        connectedTile = newConnectedTile;
    }
}
