/*
 * Serializable integer grid point with addition, subtraction, value equality and Manhattan
 * distance.
 */
using UnityEngine;

[System.Serializable]
public struct Vector2Int
{
    public int x;
    public int y;

    public Vector2Int(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2Int operator +(Vector2Int a, Vector2Int b)
    {
        return new Vector2Int(a.x + b.x, a.y + b.y);
    }

    public static Vector2Int operator -(Vector2Int a, Vector2Int b)
    {
        return new Vector2Int(a.x - b.x, a.y - b.y);
    }

    public static bool Equivalent(Vector2Int a, Vector2Int b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static int DistanceMan(Vector2Int a, Vector2Int b)
    {
        // Manhattan distance: (0,0) to (2,-3) is 2 + 3 = 5.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    public override bool Equals(object obj)
    {
        return obj is Vector2Int && Equivalent(this, (Vector2Int)obj);
    }

    public override int GetHashCode()
    {
        // Multiplication binds before XOR, so (1,2) hashes to 397 ^ 2 = 399. Equal points always
        // hash the same.
        return x * 397 ^ y;
    }
}
