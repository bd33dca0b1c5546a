/*
 * Chooses and places a concrete room prefab at a placeholder position during dungeon generation.
 * Four GhostRoomDoorCollision probes each fill one slot of neighborsOccupied, neighborsWithDoors
 * and collisionsChecked, and the last probe to report triggers CheckCollisions. The cell's grid
 * parity then decides room or hallway, and BeginFilter picks a candidate list and filter.
 * PlaceRooms then instantiates a random valid prefab, lets RoomManager resume placement and
 * destroys the placeholder.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostRoom : MonoBehaviour
{
    [SerializeField] private GameObject[] Rooms;
    [SerializeField] private GameObject[] EndRooms;
    [SerializeField] private GameObject[] Hallways;

    /// <summary>
    /// True for a room cell and false for a hallway cell; recomputed from the position in
    /// CheckCollisions.
    /// </summary>
    public bool currentRoomType = true;
    /// <summary>
    /// Set by SpawnPoint. It is false once RoomManager projects that the dungeon has reached its
    /// target size, which sends room cells to end rooms.
    /// </summary>
    public bool filterType = true;

    public List<GameObject> validRooms = new List<GameObject>();
    /// <summary>
    /// The three arrays share direction indices 0 to 3 with RoomData.openings and
    /// GhostRoomDoorCollision.direction.
    /// </summary>
    public bool[] neighborsOccupied = new bool[4];
    public bool[] neighborsWithDoors = new bool[4];
    public bool[] collisionsChecked = new bool[4];

    private RoomManager roomManager;

    void Awake()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>(); 
    }

    public void CheckCollisions()
    {
        // Waits until all four probes have reported, so the filter runs with complete neighbour
        // data.
        if (collisionsChecked[0] && collisionsChecked[1] && collisionsChecked[2] && collisionsChecked[3])
        {
            // Checkerboard by coordinate parity: equal parity is a room cell and mixed parity a
            // hallway. For example, (4, 2) is a room and (4, 3) a hallway; a negative odd
            // coordinate gives -1, which still counts as odd.
            if(transform.position.x % 2 == 0)
            {
                if(transform.position.y % 2 == 0)
                {
                    currentRoomType = true;   
                }
                else
                {
                    currentRoomType = false;
                }
            }
            else
            {
                if(transform.position.y % 2 == 0)
                {
                    currentRoomType = false;   
                }
                else
                {
                    currentRoomType = true;   
                }
            }
            BeginFilter();
        }
    }

    private void BeginFilter()
    {
        // The very first placement draws from EndRooms but applies the looser standard filter, so
        // it may open in directions that have no neighbour.
        if(roomManager.currentRooms == 0) 
        {
            StandardFilter(EndRooms);
            return;
        }
        if(currentRoomType && filterType)
        {
            StandardFilter(Rooms);
            return;
        }
        if(!currentRoomType)
        {
            HallwayFilter();
            return;
        }
        // Reached only by a room cell whose filterType is false, which caps that branch of the
        // dungeon.
        EndFilter();
    }
    private void StandardFilter(GameObject[] list)
    {
        // Pass one keeps prefabs that have an opening toward every neighbouring door.
        foreach (GameObject room in list)
        {
            RoomData roomData = room.GetComponent<RoomData>();

            // Check if the roomData meets the conditions for selection
            bool isValid = true;
            for (int i = 0; i < 4; i++)
            {
                if (neighborsWithDoors[i] && !roomData.openings[i])
                {
                    isValid = false;
                    break;
                }
            }

            if (isValid)
            {
                validRooms.Add(room);
            }
        }
        // Pass two drops prefabs that would open into an occupied neighbour with no door. Example:
        // doors [T,F,F,F] and occupied [T,T,F,F]; openings [T,T,F,F] is removed at index 1, while
        // openings [T,F,T,F] stays because index 2 is empty space.
        for(int i = validRooms.Count - 1; i >= 0; i--)
        {
            RoomData roomData = validRooms[i].GetComponent<RoomData>();
            bool remove = false;
            for(int o = 0; o < 4; o++)
            {
                if(roomData.openings[o] && neighborsOccupied[o] && !neighborsWithDoors[o])
                {
                    remove = true;
                    break;
                }
            }
            if(remove)
            {
                validRooms.RemoveAt(i);
            }
        }
        if(validRooms.Count > 0)
        {
            GameObject chosenObject = validRooms[Random.Range(0, validRooms.Count)];
            // Only rooms placed through this path or EndFilter raise the count; hallways do not.
            roomManager.currentRooms ++;
            PlaceRooms(chosenObject);
            return;
        }
        // Reached only when validRooms is empty, so EndFilter starts from a clean list.
        EndFilter();
    }

    private void EndFilter()
    {
        foreach (GameObject room in EndRooms)
        {
            RoomData roomData = room.GetComponent<RoomData>();

            // Check if the roomData meets the conditions for selection
            bool isValid = true;
            for (int i = 0; i < 4; i++)
            {
                // End rooms must match the neighbour doors exactly, opening only where a door
                // already faces this cell.
                if (roomData.openings[i] != neighborsWithDoors[i])
                {
                    isValid = false;
                    break;
                }
            }

            if (isValid)
            {
                validRooms.Add(room);
            }
        }
        GameObject chosenObject = validRooms[Random.Range(0, validRooms.Count)];
        roomManager.currentRooms ++;
        PlaceRooms(chosenObject);
    }

    private void HallwayFilter()
    {
        foreach (GameObject room in Hallways)
        {
            RoomData roomData = room.GetComponent<RoomData>();

            // Check if the roomData meets the conditions for selection
            bool isValid = true;
            for (int i = 0; i < 4; i++)
            {
                if (neighborsWithDoors[i] && !roomData.openings[i])
                {
                    isValid = false;
                    break;
                }
            }

            if (isValid)
            {
                validRooms.Add(room);
            }
        }
        for(int i = validRooms.Count - 1; i >= 0; i--)
        {
            RoomData roomData = validRooms[i].GetComponent<RoomData>();
            bool remove = false;
            for(int o = 0; o < 4; o++)
            {
                if(roomData.openings[o] && neighborsOccupied[o] && !neighborsWithDoors[o])
                {
                    remove = true;
                    break;
                }
            }
            if(remove)
            {
                validRooms.RemoveAt(i);
            }
        }
        
        // Hallways are placed without incrementing currentRooms.
        GameObject chosenObject = validRooms[Random.Range(0, validRooms.Count)];
        PlaceRooms(chosenObject);
    }

    private void PlaceRooms(GameObject prefab)
    {
        // RoomManager does not take the next spawn point until 0.25 s after the reset call below.
        Instantiate(prefab, transform.position, Quaternion.identity); 
        roomManager.ResetActiveRoomPlacement();
        Destroy(gameObject);
    }
}
