/*
 * Marks a candidate cell next to a placed room. It registers with RoomManager on Start and flags
 * itself occupied when a room boundary overlaps it. When RoomManager picks it, it spawns a ghost
 * room carrying filterType, or, if occupied, just removes itself.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public GameObject ghostRoom;
    private RoomManager roomManager;

    public bool isOccupied;

    void Start()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.spawnPoints.Add(gameObject);
    }

    public void CheckAndSpawn(bool filterType)
    {
        if(isOccupied)
        {
            Destroy(gameObject);
            // No ghost room will reset the gate in this case, so it is cleared here directly.
            roomManager.activeRoomPlacement = false;
        }
        else
        {
            GhostRoom ghostRoomScript = Instantiate(ghostRoom, transform.position, Quaternion.identity)
                .GetComponent<GhostRoom>();
            ghostRoomScript.filterType = filterType;
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("RoomBoundaries"))
        {
            isOccupied = true;
        }

    }
}
