/*
 * Idle until Run is called, then wanders between random points around roomCenter and periodically
 * releases a bat. While a bat is out, the vampire is hidden, its collider is off and wandering
 * pauses. It reappears only after the bat destroys itself at the end of its return flight.
 */
using System.Collections;
using UnityEngine;

public class VampireAI : MonoBehaviour
{
    [SerializeField]
    private GameObject bat;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private BoxCollider2D boxCollider2D;
    private bool active = false;
    private bool batActive = false;
    private bool movingToPosition = false;
    private float moveSpeed = 5;
    public Vector2 roomCenter;
    private Vector3 targetPosition;

    public void Run() {
        active = true;
        StartCoroutine(SpawnBat());
    }
    
    private void FixedUpdate() {
        if (!active) {
            return;
        }
        if (!movingToPosition && !batActive) {
            movingToPosition = true;
            // Picks a point within 10 units either side horizontally, and from 4 below to 5 above
            // vertically, keeping the current z.
            targetPosition = new Vector3(Random.Range(roomCenter.x - 10, roomCenter.x + 10), Random.Range(roomCenter.y - 4, roomCenter.y + 5), transform.position.z);
        }
        if (movingToPosition && !batActive) {
            // A new point is chosen only after the previous one is reached within 0.1 units.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
                movingToPosition = false;
        }
    }

    private IEnumerator SpawnBat() {
        while (true) {
            // The int overload gives a wait of 6, 7 or 8 seconds between bats.
            float waitTime = Random.Range(6, 9);
            yield return new WaitForSeconds(waitTime);

            batActive = true;
            spriteRenderer.enabled = false;
            boxCollider2D.enabled = false;

            GameObject bat1 = Instantiate(bat, transform.position, Quaternion.identity);
            // A destroyed Unity object compares equal to null, so this loop ends once BatAI
            // destroys the bat.
            while (bat1 != null) {
                yield return null;
            }
            batActive = false;
            spriteRenderer.enabled = true;
            boxCollider2D.enabled = true;
        }
    }

}
