/*
 * Probes one side of a ghost room. On Start it looks for Door and RoomBoundaries colliders within
 * 0.1 units and records what it found in the GhostRoom's arrays at its direction index. It then
 * marks that side checked and asks the ghost room to filter, which proceeds only once all four
 * sides have reported.
 */
using UnityEngine;

public class GhostRoomDoorCollision : MonoBehaviour
{
    [SerializeField] private int direction;
    [SerializeField] private GhostRoom ghostRoom;

    void Start()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 0.1f);

        bool door = false;
        bool boundary = false;

        foreach(Collider2D collider in colliders)
        {
            if(collider.CompareTag("Door"))
            {
                door = true;
            }
            else if(collider.CompareTag("RoomBoundaries"))
            {
                boundary = true;
            }
            if(door && boundary){break;}
        }

        if(door){ghostRoom.neighborsWithDoors[direction] = true;}
        if(boundary){ghostRoom.neighborsOccupied[direction] = true;}

        ghostRoom.collisionsChecked[direction] = true;
        ghostRoom.CheckCollisions();
    }
}
