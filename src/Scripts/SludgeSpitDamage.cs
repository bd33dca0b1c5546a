/*
 * Launches a projectile toward where the player stood at spawn, moving at spitSpeed. It damages
 * the player on contact and removes itself then or after 5 seconds, whichever comes first.
 */
using System.Collections;
using UnityEngine;

public class SludgeSpitDamage : MonoBehaviour
{
    private GameObject player;
    private Rigidbody2D rb;
    public float damage;
    public float spitSpeed;

    [System.Obsolete]
    void Start() {
        player = GameObject.Find("Cyrus");
        rb = this.GetComponent<Rigidbody2D>();
        Vector2 direction = (player.transform.position - transform.position).normalized;
        // The direction is fixed at launch, so the spit travels in a straight line.
        rb.velocity = direction * spitSpeed;
        StartCoroutine(SpitTimer());
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            other.GetComponent<PlayerHealth>().health -= damage;
            Destroy(this.gameObject);
        }
    }

    private IEnumerator SpitTimer() {
        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }
}
