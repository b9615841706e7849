/// <summary>
/// Each value is a separate bit, so types can be combined and tested bitwise.
/// </summary>
[System.Flags]
public enum TileType
{
    Flat = 1,
    Wall = 2,
    Door = 4,
    Item = 8
}
