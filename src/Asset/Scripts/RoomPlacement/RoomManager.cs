/*
 * Drives dungeon generation from Update in two phases. While placingRooms is set, it takes one
 * spawn point at a time, lets that point spawn a ghost room, and waits for activeRoomPlacement to
 * clear before taking the next. Once no spawn points remain, it switches to dressing rooms, giving
 * each queued RoomArtGenerator a role each time activeArtPlacement clears. When the art queue is
 * empty it raises loadPlayer, which SingletonManager and RoomArtGenerator wait on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RoomManager : MonoBehaviour
{
    public List<GameObject> spawnPoints = new List<GameObject>();
    public List<GameObject> enemyRoomPrefabs;
    public List<GameObject> enemies;
    public List<GameObject> roomArtGenerators = new List<GameObject>();
    /// <summary>
    /// Enemy spawner prefabs; RoomArtGenerator.EnemyRoom picks one of them for each enemy room.
    /// </summary>
    public List<GameObject> enemySpawnPoints = new List<GameObject>();
    private SpawnPoint spawnPointScript;

    [Header("Room Art")]
    public bool activeArtPlacement = false;
    private bool hasStartRoom = false;

    //Room art variables
    [Header("Specific Room Art")]
    public GameObject staircase;
    public GameObject pedestal;
    public GameObject healthPedestal;

    [Header("Complexity")]
    public int dungeonComplexity = 10;

    [Header("Room Placement")]
    public int currentRooms = 0;
    private int projectedRooms = 0;
    public bool placingRooms = true;
    public bool currentRoomType = true;
    public bool loadPlayer = false;
    public bool changePlacingRooms = false;
    /// <summary>
    /// Gate set here and cleared either directly by SpawnPoint or, after a 0.25 s delay, by
    /// GhostRoom placement.
    /// </summary>
    public bool activeRoomPlacement = false;

    void Update()
    {
        if(placingRooms && !activeRoomPlacement && spawnPoints.Count > 0)
        {
            // Destroyed spawn points compare equal to null and are pruned first; iterating
            // backward keeps the remaining indices valid.
            for(int i = spawnPoints.Count - 1; i >= 0; i --)
            {
                if(spawnPoints[i] == null)
                {
                    spawnPoints.RemoveAt(i);
                }
            }
            if(spawnPoints.Count == 0)
            {
                return;
            }
            activeRoomPlacement = true;
            // Projects the final count as rooms already placed plus unoccupied spawn points.
            // Example: 7 placed rooms, 3 free points and complexity 10 give 10, so this point
            // spawns with filterType false.
            projectedRooms = currentRooms;

            for(int i = 0; i < spawnPoints.Count; i ++)
            {
                spawnPointScript = spawnPoints[i].GetComponent<SpawnPoint>();
                if(!spawnPointScript.isOccupied)
                {
                    projectedRooms ++;
                }
            }

            spawnPointScript = spawnPoints[0].GetComponent<SpawnPoint>();

            if(projectedRooms >= dungeonComplexity)
            {
                spawnPointScript.CheckAndSpawn(false);
            }
            else
            {
                spawnPointScript.CheckAndSpawn(true);
            }
            // CheckAndSpawn has already destroyed the point, and removing it here keeps the queue
            // in step.
            spawnPoints.RemoveAt(0);
        }
        else if(spawnPoints.Count == 0 && !changePlacingRooms)
        {
            // changePlacingRooms latches the switch so it happens only once per generation.
            changePlacingRooms = true;
            placingRooms = false;
        }
        if(!placingRooms)
        {
            if(roomArtGenerators.Count > 0 && !activeArtPlacement)
            {
                activeArtPlacement = true;
                RoomArtGenerator roomArtGeneratorScript = roomArtGenerators[0].GetComponent<RoomArtGenerator>();
                MaterialHolder materialHolder = gameObject.GetComponent<MaterialHolder>();

                // Roles depend on queue position, since Count includes the current entry. With 5
                // queued, 4 placed rooms and depth 3: weapon start room, then empty (Count 4),
                // health (3), weapon (2), staircase (last).
                if(!hasStartRoom)
                {
                    hasStartRoom = true;
                    roomArtGeneratorScript.WeaponRoom();
                }
                else if(roomArtGenerators.Count == currentRooms)
                {
                    roomArtGeneratorScript.SpawnEmptyRoom();
                }
                else if(roomArtGenerators.Count == 1)
                {
                    roomArtGeneratorScript.StaircaseRoom();
                } 
                else if(roomArtGenerators.Count == 2)
                {
                    roomArtGeneratorScript.WeaponRoom();
                }
                else if(roomArtGenerators.Count == 3 && materialHolder.currentDepth > 2)
                {
                    roomArtGeneratorScript.HealthRoom(); 
                }
                else
                {
                    roomArtGeneratorScript.EnemyRoom();
                }
                roomArtGenerators.RemoveAt(0);
            }
            // loadPlayer stays true while the queue is empty, and FadeIn in SingletonManager waits
            // on it.
            if(roomArtGenerators.Count == 0)
            {
                loadPlayer = true; 
            }
        }
    }
    public void ResetActiveRoomPlacement()
    {
        // Invoke finds the method by name, so renaming ResetRoomPlacement also requires changing
        // this string.
        Invoke("ResetRoomPlacement", 0.25f);  
    }

    void ResetRoomPlacement()
    {
        activeRoomPlacement = false;
    }

    public void ResetActiveArtPlacement()
    {
        Invoke("ResetArtPlacement", 0.25f);
    }

    void ResetArtPlacement()
    {
        activeArtPlacement = false;
    }


}
