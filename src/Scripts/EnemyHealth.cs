/*
 * Takes damage from the player's blade and destroys the enemy at zero health, with an immunity
 * window after each hit. A hit counts only while the blade's weapon is held and PlayerAttack
 * reports its damaging phase.
 */
using System.Collections;
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
    public float health;
    public float immunityTime;
    private bool isImmune = false;

    void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Blade") && !isImmune) {
            ConstructWeapon weaponCS = other.transform.parent.gameObject.GetComponent<ConstructWeapon>();
            PlayerAttack playerAttackCS = GameObject.Find("Cyrus").GetComponent<PlayerAttack>();
            WeaponDamage weaponDamageCS = other.GetComponent<WeaponDamage>();
            // Ignores hits from a dropped weapon and from contact outside the outward part of a
            // swing.
            if (!weaponCS.isHeld || !playerAttackCS.attackDamageEnabled) {
                return;
            }

            health -= weaponDamageCS.attackDamage;
            if (health <= 0) { 
                Destroy(this.gameObject);
            }
            StartCoroutine(ImmunityTime());
        }
    }

    IEnumerator ImmunityTime() {
        isImmune = true;
        yield return new WaitForSeconds(immunityTime);
        isImmune = false;
    }


    public void HealthScale(int difficulty, int depth) {
        // Adds 10% health per step of difficulty + depth above 1. For example, difficulty 2 and
        // depth 3 give 1 + 0.1 × 4 = 1.4 times the base.
        health *= 1 + 0.1f * (difficulty + depth - 1);
    }
}
