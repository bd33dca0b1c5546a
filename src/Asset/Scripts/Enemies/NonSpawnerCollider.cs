/*
 * Marks a non-combat room as visited when the player first enters: the trigger switches itself off
 * and the point-of-interest object is shown.
 */
using UnityEngine;

public class NonSpawnerCollider : MonoBehaviour
{
    public bool playerEntered = false;

    [SerializeField] private GameObject POI;
    [SerializeField] private BoxCollider2D boxCollider2D;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerEntered = true;
            boxCollider2D.enabled = false;
            POI.SetActive(true);
        }
    }
}
