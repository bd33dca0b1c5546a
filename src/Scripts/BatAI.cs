/*
 * Flies a bat in a straight line from its spawn point to where the player object named Cyrus stood
 * at spawn time, then flies back and destroys itself. The target is captured once in Start, so
 * later player movement is not tracked.
 */
using UnityEngine;

public class BatAI : MonoBehaviour
{
    [SerializeField]
    private BatDamage batDamage;
    public bool returning = false;
    private Vector2 startPosition;
    private Vector2 targetPosition;
    public int moveSpeed;
    private GameObject player;

    void Start()
    {
        player = GameObject.Find("Cyrus");
        startPosition = new Vector2(transform.position.x, transform.position.y);
        targetPosition = new Vector2(player.transform.position.x, player.transform.position.y);
    }
    
    void Update()
    {
        if (!returning) {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
            // Arriving within 0.1 units of the target starts the return leg.
            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
                returning = true;
        } else {
            // The damage hitbox stays off for the whole return flight, so the bat only hurts on
            // the way out.
            batDamage.hitbox.enabled = false;
            transform.position = Vector3.MoveTowards(transform.position, startPosition, moveSpeed * Time.deltaTime);
            if (Vector3.Distance(transform.position, startPosition) < 0.1f)
                Destroy(this.gameObject);
        }
    }
}
