/*
 * Copies the player's raw health onto a UI slider every frame, so the slider's own min and max set
 * the scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    public Slider slider;
    PlayerHealth playerHealth;

    void Start()
    {
        playerHealth = GameObject.Find("Cyrus").GetComponent<PlayerHealth>();
    }

    // Update is called once per frame
    void Update()
    {
        slider.value = playerHealth.health;
    }
}
