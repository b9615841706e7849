/*
 * Fills each room except the first two and the last with enemies once a game session exists. A
 * per-level pool and threat budget come first. The budget is then scaled by the number of active
 * players, and an optional boss room is chosen. In each room, enemies are placed on random free
 * Flat cells until the room's threat sum reaches the budget, the enemy cap is hit or 1000 attempts
 * are used. SpawnEnemy creates each enemy and colours it, puts it on its tile and registers it
 * with the Enemies team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Pairs an enemy prefab with the threat it adds to a room's running total.
/// </summary>
[Serializable]
public class EnemyPrefab
{
    public GameObject prefab;
    public float threatLevel;
}
public class EnemySpawner : MonoBehaviour
{
    public Transform enemyParent;
    public List<EnemyPrefab> enemyPrefabs;
    public EnemyPrefab bossPrefab;

    /// <summary>
    /// Several settings carry across rooms: the forced first index, the bossSpawned flag and the
    /// pools. Only enemyCount, placeAttempts and the threat sum reset for each room.
    /// </summary>
    public void SpawnEnemies()
    {
        if (GameSession.instance == null) return;

        List<int> possibleEnemyIndices = new List<int>();
        int indexToSkip = -1;
        int currentLevel = GameSession.instance.level;
        bool isBossLevel = false;
        float threatLevel = 0;

        // Repeated indices in the pool weight the random pick. At level 1, for example, index 0 is
        // drawn two times in three and index 1 one time in three. indexToSkip is not skipped: it
        // names the type forced for the first regular enemy of the level, after which it is set to
        // -1.
        if (currentLevel == 0)
        {
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            indexToSkip = 0;
            threatLevel = 3;
        }
        else if (currentLevel == 1)
        {
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(1);
            indexToSkip = 1;
            threatLevel = 5;
        }
        else if (currentLevel == 2)
        {
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(1);
            indexToSkip = 1;
            threatLevel = 7;
        }
        else if (currentLevel == 3)
        {
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(2);
            indexToSkip = 2;
            threatLevel = 9;
        }
        else if (currentLevel == 4)
        {
            isBossLevel = true;
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(2);
            indexToSkip = 2;
            threatLevel = 12;
        }
        else
        {
            // From level 5 up, the budget is 7 plus the level, and a boss appears on levels 7, 10,
            // 13 and so on. Levels 5 and 6 have no boss.
            if (currentLevel >= 7 && (currentLevel - 1) % 3 == 0)
            {
                isBossLevel = true;
            }
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(0);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(1);
            possibleEnemyIndices.Add(2);
            threatLevel = 7 + currentLevel;
        }

        // A player counts only when its slot is filled and is not flagged dontRespawn.
        int activePlayers = 0;
        for (int i = 0; i < GameSession.instance.players.Length; i++)
        {
            if (GameSession.instance.players[i] != null && !GameSession.instance.dontRespawn[i])
            {
                activePlayers++;
            }
        }

        // The budget is scaled and clamped by player count, for example level 10 with its budget
        // of 17: one player gives 17 × 0.3 = 5.1, two give 8.5, three give 13.6 clamped to 12, and
        // four give 20.4 clamped to 14. With zero or more than four active players the budget
        // stays unscaled.
        if (activePlayers == 1)
        {
            threatLevel *= 0.3f;
            threatLevel = Mathf.Clamp(threatLevel, 2, 8);
        }
        else if (activePlayers == 2)
        {
            threatLevel *= 0.5f;
            threatLevel = Mathf.Clamp(threatLevel, 2, 10);
        }
        else if (activePlayers == 3)
        {
            threatLevel *= 0.8f;
            threatLevel = Mathf.Clamp(threatLevel, 2, 12);
        }
        else if (activePlayers == 4)
        {
            threatLevel *= 1.2f;
            threatLevel = Mathf.Clamp(threatLevel, 2, 14);
        }

        bool bossSpawned = false;
        int bossIndex = 0;
        if (isBossLevel)
        {
            // The int range excludes its upper bound, so the boss room is one of 2 .. Count-2.
            // This matches exactly the rooms the loop below fills.
            bossIndex = Random.Range(2, GameSession.instance.currentBoard.rooms.Count-1);
        }
        int maxEnemies = 0;
        Vector2Int roomDimensions;
        int enemyCount = 0;
        for (int i = 0; i < GameSession.instance.currentBoard.rooms.Count-1; i++)
        {
            if (i != 0 && i != 1)
            {
                Room currentRoom = GameSession.instance.currentBoard.rooms[i];
                roomDimensions = currentRoom.max - currentRoom.min;
                // The cap is a quarter of the room's area, rounded. Example: a room 8 by 6 gives
                // 48 / 4 = 12 enemies at most.
                maxEnemies = Mathf.RoundToInt((roomDimensions.x * roomDimensions.y) / 4f);
                enemyCount = 0;
                bool singleEnemyRoom = false;
                int singleEnemyIndex = 0;
                // From level 3, a room has a 30 percent chance to use one enemy type, drawn from
                // the full enemyPrefabs list rather than the weighted pool. The forced first type
                // still wins if it is pending.
                if (currentLevel >= 3)
                {
                    singleEnemyRoom = Random.value < 0.3f;
                    if (singleEnemyRoom)
                    {
                        singleEnemyIndex = Random.Range(0, enemyPrefabs.Count);
                    }
                }
                int placeAttempts = 0;
                float threatLevelCount = 0;
                // The budget is checked before each spawn, so the last enemy can go past it.
                // Example: with a budget of 5 and threat 2 each, the totals run 2, 4, 6, and three
                // enemies spawn.
                while (threatLevelCount < threatLevel && placeAttempts < 1000 && enemyCount < maxEnemies)
                {
                    placeAttempts++;
                    int x = Random.Range(currentRoom.min.x+1, currentRoom.max.x-1);
                    int y = Random.Range(currentRoom.min.y+1, currentRoom.max.y-1);
                    Tile tileToPlace = currentRoom[x, y];
                    if (tileToPlace.type == TileType.Flat && tileToPlace.occupier == null)
                    {
                        if (isBossLevel && !bossSpawned && i == bossIndex)
                        {
                            bossSpawned = true;
                            EnemyPrefab spawningEnemy = bossPrefab;
                            int colorIndex = Random.Range(0, 4);
                            SpawnEnemy(spawningEnemy.prefab, tileToPlace, colorIndex);
                            // Adding 10000 ends this room's loop straight after the boss, so the
                            // boss room holds only the boss plus any enemies placed before it. The
                            // boss does not count towards enemyCount.
                            threatLevelCount = threatLevelCount + 10000;
                        }
                        else
                        {
                            int spawningEnemyIndex = 0;
                            if (indexToSkip != -1)
                            {
                                spawningEnemyIndex = indexToSkip;
                                indexToSkip = -1;
                            }
                            else if (singleEnemyRoom)
                            {
                                spawningEnemyIndex = singleEnemyIndex;
                            }
                            else
                            {
                                spawningEnemyIndex = possibleEnemyIndices[Random.Range(0, possibleEnemyIndices.Count)];
                            }

                            EnemyPrefab spawningEnemy = enemyPrefabs[spawningEnemyIndex];
                            // The colour index 0..3 picks both the creature colour and the
                            // virusColors entry used for its minimap icon.
                            int colorIndex = Random.Range(0, 4);
                            SpawnEnemy(spawningEnemy.prefab, tileToPlace, colorIndex);
                            threatLevelCount = threatLevelCount + spawningEnemy.threatLevel;
                            enemyCount++;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the new enemy under enemyParent, moves its Creature onto the tile through TeleportTo
    /// and adds it to the Enemies team when a session exists. It then tints the minimap icon with
    /// the session colour at colorIndex.
    /// </summary>
    public GameObject SpawnEnemy(GameObject enemyPrefab, Tile tile, int colorIndex)
    {
        GameObject newEnemy =
            Instantiate(enemyPrefab, tile.GetWorldPosition(), Quaternion.identity);
        newEnemy.GetComponent<AI>().SetColor((CreatureColor)colorIndex);
        newEnemy.transform.parent = enemyParent;
        Creature newCreature = newEnemy.GetComponent<Creature>();
        newCreature.TeleportTo(tile);
        if (GameSession.instance != null)
        {
            GameSession.instance.GetCreatureTeam("Enemies").Add(newCreature);
        }
        newCreature.mm_Icon.material.SetColor("_Color", GameSession.instance.virusColors[colorIndex]);
        return newEnemy;
    }
}
