/*
 * Board tile that also works as a passage, adding a target room, lock and main-door flags, its
 * scene object and a linked door to Tile.
 */
using UnityEngine;

public class Door : Tile
{
    public Room targetRoom;
    public bool locked;
    public DoorObject doorObject;
    public bool mainDoor;

    public Door linkedDoor;

    public Door(Vector2Int newPosition, TileType newType, float newYPosition = 0, Direction newDirection = Direction.North) : base(newPosition, newType, newYPosition, newDirection)
    {

    }
}
