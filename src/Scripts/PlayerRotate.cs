/*
 * Faces the player left or right by setting localScale.x to 1 or -1. It follows horizontal
 * movement when the mouse is disabled and the cursor's world position otherwise. The flip is
 * skipped while disableRotate is set, which PlayerAttack does for a whole swing, keeping the
 * facing that swing's angle was computed from. Each frame the camera then steps a full view when
 * the player passes the edge of the current one.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerRotate : MonoBehaviour
{
    [SerializeField]
    private PlayerMovement playerMovement;
    [SerializeField]
    private Camera mainCamera;

    public bool disableRotate = false;

    void Update()
    {
        Vector3 scale = transform.localScale;
        if (!disableRotate) {
            if (playerMovement.mouseDisabled) {
                // Take input and flip unit
                if (playerMovement.moveInput.x > 0) {
                    // Zero horizontal input leaves scale.x unchanged, so the player keeps facing
                    // the last direction moved.
                    scale.x = 1f;
                }
                else if (playerMovement.moveInput.x < 0) {
                    scale.x = -1f;
                }

                transform.localScale = scale;
                
            } else {
                // Rotate to cursor
                Vector3 mouseLoc = Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue());

                // Set it to the x-axis (dot) direction
                if (mouseLoc.x > transform.position.x) {
                    // The cursor is converted with Camera.main, not the serialized mainCamera. A
                    // cursor directly above or below the player keeps the current facing.
                    scale.x = 1f;
                }
                else if (mouseLoc.x < transform.position.x) {
                    scale.x = -1f;
                }

                transform.localScale = scale;
            }
        }
        // Runs even while rotation is disabled, so the camera keeps following during an attack.
        UpdateCamera();
    }

    private void UpdateCamera() {
        Vector3 distance = new Vector3(Mathf.Abs(mainCamera.transform.position.x - transform.position.x), Mathf.Abs(mainCamera.transform.position.y - transform.position.y));

        // Once the player is more than 11.95 units sideways from the camera, it jumps 23 units
        // that way. For example, camera at x 0 and player at 12 moves the camera to 23, leaving
        // the player 11 units behind it.
        if (distance.x > 11.95f) {
            if (transform.position.x > mainCamera.transform.position.x) {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x + 23f, mainCamera.transform.position.y, mainCamera.transform.position.z);
            }
            else {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x - 23f, mainCamera.transform.position.y, mainCamera.transform.position.z);
            }
        }
        // The same rule applies vertically: beyond 7.3 units the camera steps 13 units toward the
        // player, at most once per frame.
        if (distance.y > 7.3f) {
            if (transform.position.y > mainCamera.transform.position.y) {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y + 13f, mainCamera.transform.position.z);
            }
            else {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y - 13f, mainCamera.transform.position.z);
            }
        }
    }
}
