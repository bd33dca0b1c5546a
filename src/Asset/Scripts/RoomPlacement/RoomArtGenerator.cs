/*
 * Dresses one placed room once generation ends. Start adds the object to RoomManager's queue, and
 * RoomManager later calls one of the room methods. Each method lays a random floor prefab, which
 * lets RoomManager move to the next queue entry 0.25 s later, and spawns the room's content.
 * Content rooms then start a coroutine that lights the torches once the player has entered and
 * loading has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomArtGenerator : MonoBehaviour
{
    private RoomManager roomManager;
    private EnemySpawnerCollider enemySpawnerScript;
    private NonSpawnerCollider nonSpawnerScript;

    /// <summary>
    /// Stays inactive until the room is visited, except in empty rooms, where it is lit
    /// immediately.
    /// </summary>
    [SerializeField] private GameObject torchFlames; 
    void Start()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.roomArtGenerators.Add(gameObject);

    }
    public void EnemyRoom()
    {
        SpawnFloor();
        int selection = Random.Range(0, roomManager.enemySpawnPoints.Count);
        GameObject enemyGroup = Instantiate(roomManager.enemySpawnPoints[selection], transform.position, Quaternion.identity);
        // Kept so that SpawnTorches can poll playerEntered; the spawner prefab must carry an
        // EnemySpawnerCollider.
        enemySpawnerScript = enemyGroup.GetComponent<EnemySpawnerCollider>();
        StartCoroutine(SpawnTorches(true));
    }
    public void HealthRoom()
    {
        SpawnFloor();
        GameObject healthPedestal = Instantiate(roomManager.healthPedestal, transform.position, Quaternion.identity);
        nonSpawnerScript = healthPedestal.GetComponent<NonSpawnerCollider>(); 
        StartCoroutine(SpawnTorches(false));
    }

    public void WeaponRoom()
    {
        SpawnFloor();
        GameObject pedestal = Instantiate(roomManager.pedestal, transform.position, Quaternion.identity);
        nonSpawnerScript = pedestal.GetComponent<NonSpawnerCollider>(); 
        StartCoroutine(SpawnTorches(false));
    }

    public void StaircaseRoom()
    {
        SpawnFloor();
        GameObject staircase = Instantiate(roomManager.staircase, transform.position, Quaternion.identity);
        nonSpawnerScript = staircase.GetComponent<NonSpawnerCollider>(); 
        StartCoroutine(SpawnTorches(false));
    }

    public void SpawnEmptyRoom()
    {
        SpawnFloor();
        torchFlames.SetActive(true);
    }

    public void SpawnFloor()
    {
        // Floors come from enemyRoomPrefabs for every room type, not only for enemy rooms.
        int selection = Random.Range(0, roomManager.enemyRoomPrefabs.Count); 
        Instantiate(roomManager.enemyRoomPrefabs[selection], transform.position, Quaternion.identity);
        roomManager.ResetActiveArtPlacement();
    }

    /// <summary>
    /// Polls every frame. Both conditions must hold, so entering the room before RoomManager sets
    /// loadPlayer does not light the torches.
    /// </summary>
    IEnumerator SpawnTorches(bool isEnemyRoom)
    {
        while (true)
        {
            if (isEnemyRoom)
            {
                if (enemySpawnerScript.playerEntered && roomManager.loadPlayer)
                {
                    torchFlames.SetActive(true);
                    break;
                }
            }
            else
            {
                if (nonSpawnerScript.playerEntered && roomManager.loadPlayer)
                {
                    torchFlames.SetActive(true);
                    break;
                }
            }
            yield return null;
        }
    }
}
