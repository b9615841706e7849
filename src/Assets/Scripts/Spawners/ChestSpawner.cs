/*
 * Places item caches in rooms from index 2 onward and records them in chests, resetting the
 * opened-chest counter each time it runs. The first room that succeeds always gets a chest. Each
 * later room then has a 20 percent chance, so at least one cache is tried for before the odds
 * drop. A chest tile becomes an Item prop, and EnemySpawner's Flat-only check then skips it. Awake
 * sets a static instance so other code can reach the spawner.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChestSpawner : MonoBehaviour
{
    public static ChestSpawner instance;
    public Board board;
    public List<ItemCache> chests;
    public GameObject chestPrefab;

    public int chestsOpened;

    void Awake()
    {
        instance = this;

    }

    public  void SpawnChests()
    {
        bool lockedRoomCache = false;
        chests.Clear();
        chestsOpened = 0;
        // The loop runs while i is below the number of room groups but takes the room at index i
        // from rooms. Index 0 and 1 are never used.
        for (int i = 2; i < board.roomGroups.Count; i++)
        {
            // lockedRoomCache turns true only after a successful placement. A room where all 1000
            // attempts fail leaves it false, so the next room still gets a guaranteed attempt.
            if (!lockedRoomCache || Random.value < 0.2f)
            {
                Room currentRoom = board.rooms[i];
                int placeAttempts = 0;
                bool chestPlaced = false;
                while (!chestPlaced && placeAttempts < 1000)
                {
                    placeAttempts++;
                    // Random.Range with int bounds excludes the upper value, so x lies in min.x+1
                    // .. max.x-2 and the cells next to the walls are avoided. Example: min.x 4 and
                    // max.x 10 give x in 5..8.
                    int x = Random.Range(currentRoom.min.x + 1, currentRoom.max.x - 1);
                    int y = Random.Range(currentRoom.min.y + 1, currentRoom.max.y - 1);
                    Tile tileToPlace = currentRoom[x, y];
                    if (tileToPlace.type == TileType.Flat && tileToPlace.occupier == null)
                    {
                        chestPlaced = true;
                        tileToPlace.isProp = true;
                        // Changing the type to Item and setting isProp stops other Flat-only
                        // placements, such as enemies, from using this cell.
                        tileToPlace.type = TileType.Item;
                        GameObject newPickup =
                            Instantiate(chestPrefab, tileToPlace.GetWorldPosition(), Quaternion.identity);
                        ItemCache chest = newPickup.GetComponent<ItemCache>();
                        chest.currentTile = tileToPlace;
                        chest.PickItems();
                        chest.SetNeighborTiles();
                        chest.transform.parent = currentRoom.boardObject.transform;
                        chests.Add(chest);
                        lockedRoomCache = true;
                    }
                }
            }
        }
            
    }
}
