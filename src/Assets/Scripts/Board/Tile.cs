/*
 * A grid cell with a type, height, facing, neighbour connections, an occupying creature and the
 * room it came from. Grid x and y map to world x and z, with yPosition as the height. The static
 * helpers convert between Direction, rotations in 45-degree steps and grid offsets, all through
 * the same clockwise compass order. ActivateTile triggers every proximity item on the current
 * board whose affected positions include this tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile
{
    public Vector2Int position;
    public TileType type;
    public float yPosition;
    public Direction direction;
    public List<TileConnection> connections = new List<TileConnection>();
    public List<TileConnection> cardinalConnections = new List<TileConnection>();
    public Creature occupier;
    public Room sourceRoom;
    public bool isProp;
    public string prefabSetName;

    public Tile(Vector2Int newPosition, TileType newType, float newYPosition = 0, Direction newDirection = Direction.North)
    {
        position = newPosition;
        type = newType;
        yPosition = newYPosition;
        direction = newDirection;
    }

    public Vector3 GetWorldPosition()
    {
        // The grid's y becomes world z; world y is the tile's height.
        return new Vector3(position.x, yPosition, position.y);
    }

    public void ActivateTile(Creature creature)
    {
        foreach (ProximityItem item in GameSession.instance.currentBoard.proximityItems)
        {
            // Null entries in the board's list are skipped.
            if (item != null && item.affectedPositions.Contains(position))
            {
                item.Activate();
            }
        }
    }

    // the eight directions clockwise from North (0 degrees), 45 degrees apart, with their grid offsets
    static readonly Direction[] compass = { Direction.North, Direction.NorthEast, Direction.East, Direction.SouthEast,
        Direction.South, Direction.SouthWest, Direction.West, Direction.NorthWest };
    static readonly Vector2Int[] offsets = { new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(1, 0), new Vector2Int(1, -1),
        new Vector2Int(0, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 0), new Vector2Int(-1, 1) };

    public static float DirectionToRotation(Direction direction)
    {
        // Center and None are not in the compass, so IndexOf returns -1. That is clamped to 0,
        // giving North's 0 degrees.
        return Mathf.Max(0, System.Array.IndexOf(compass, direction)) * 45f;
    }

    public static Direction RotationToDirection(float rotation)
    {
        // Rounds to the nearest 45-degree step. The double modulo keeps negative angles in range:
        // -45 gives -1, then (-1 % 8 + 8) % 8 = 7, which is NorthWest.
        return compass[(Mathf.RoundToInt(rotation / 45f) % 8 + 8) % 8];
    }

    public static float GetRotation(Vector2Int from, Vector2Int to)
    {
        // Atan2(dx, dy) measures the angle from +y (North) clockwise toward +x. From (0,0) to
        // (1,0) this gives 90, which is East.
        return Mathf.Atan2(to.x - from.x, to.y - from.y) * Mathf.Rad2Deg;
    }

    public static List<Direction> GetAdjacentDirections(Direction direction)
    {
        float rotation = DirectionToRotation(direction);
        // Returns the direction itself and its two 45-degree neighbours. For East (90) these are
        // NorthEast and SouthEast; for Center or None the neighbours are NorthWest and NorthEast,
        // because the rotation falls back to 0.
        return new List<Direction> { direction, RotationToDirection(rotation - 45), RotationToDirection(rotation + 45) };
    }

    public static bool IsDirectionDiagonal(Direction direction)
    {
        // Odd compass indices are the diagonals. Center and None give -1, and -1 % 2 is -1, so
        // they count as not diagonal.
        return System.Array.IndexOf(compass, direction) % 2 == 1;
    }

    public static Vector2Int DirectionToOffset(Direction direction)
    {
        int index = System.Array.IndexOf(compass, direction);
        // Center and None map to the zero offset.
        return index < 0 ? new Vector2Int(0, 0) : offsets[index];
    }

    public static Vector2Int RotateOffset(Vector2Int offset, bool clockwise)
    {
        // A quarter turn: clockwise turns North (0,1) into East (1,0); counter-clockwise turns it
        // into West (-1,0).
        return clockwise ? new Vector2Int(offset.y, -offset.x) : new Vector2Int(-offset.y, offset.x);
    }
}
