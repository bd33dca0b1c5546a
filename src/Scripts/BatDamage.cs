/*
 * Deals damage to the player once per bat, because the hitbox disables itself on the first hit.
 */
using UnityEngine;

public class BatDamage : MonoBehaviour
{
    public float damage;
    public BoxCollider2D hitbox;

    void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player") && hitbox.enabled) {
            other.GetComponent<PlayerHealth>().health -= damage;
            hitbox.enabled = false;
        }
    }
}
