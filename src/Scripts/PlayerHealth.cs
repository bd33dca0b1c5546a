/*
 * Holds the player's health as a plain float that other scripts add to and subtract from directly.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public float health;
}
