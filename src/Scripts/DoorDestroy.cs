/*
 * Destroys this door once the RoomManager reports that room placement has finished, checking every
 * frame.
 */
using UnityEngine;

public class DoorDestroy : MonoBehaviour
{
    private RoomManager roomManager;

    void Start() {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }

    void Update()
    {
        if (!roomManager.placingRooms) {
            Destroy(this.gameObject);
        }
    }
}
