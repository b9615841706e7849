/// <summary>
/// Eight compass directions, followed by Center and None.
/// </summary>
public enum Direction
{
    North,
    South,
    East,
    West,
    NorthEast,
    SouthEast,
    SouthWest,
    NorthWest,
    Center,
    None
}
