/*
 * Swings the held weapon when the Attack input fires. A coroutine rotates the weapon out to
 * attackDegrees on an ease-in curve, holds it there for the rest of totalDuration, then sweeps it
 * back to rest. PlayerRotate's facing flip is frozen for the whole swing. attackDamageEnabled is
 * raised only during the outward phase, and EnemyHealth checks it before applying blade damage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAttack : MonoBehaviour
{
    private InputSystem_Actions inputActions;
    [SerializeField]
    private PlayerMovement playerMovement;
    [SerializeField]
    private PlayerRotate playerRotate;
    private InputAction attack;
    public int attackDegrees;
    public float maxSpeedDuration = 0.2f;
    public float totalDuration = 0.5f;
    public float exponentialSpeed = 2f;
    private bool isAttacking = false;
    public bool attackDamageEnabled = false;

    private void Awake()
    {
        inputActions = new InputSystem_Actions();
    }

    void OnEnable()
    {
        attack = inputActions.Player.Attack;
        
        attack.Enable();
        // Every press starts a coroutine, and the isAttacking check inside Attack discards presses
        // made while a swing is running.
        attack.performed += ctx => StartCoroutine(Attack());
    }

    void OnDisable()
    {
        attack.Disable();
    }

    IEnumerator Attack()
    {
        if (playerMovement.activeWeapon == null) {
            yield break;
        }
        if (isAttacking) {
            yield break;
        }
        isAttacking = true;

        playerRotate.disableRotate = true;
        attackDamageEnabled = true;
        Transform weaponTransform = playerMovement.activeWeapon.transform;
        // The sign follows facing: with localScale.x = 1 and attackDegrees 90 the target is -90,
        // and facing left gives +90.
        float targetRotation = attackDegrees * -transform.localScale.x;

        float elapsedTime = 0f;
        
        while (elapsedTime < totalDuration) {
            elapsedTime += Time.deltaTime;
            float t;
            if (elapsedTime < maxSpeedDuration) {
                // With exponentialSpeed 2 and maxSpeedDuration 0.2, t = 0.25 at 0.1 s, so a
                // quarter of the arc is covered. From 0.2 s on, the weapon holds the target angle.
                t = Mathf.Pow(elapsedTime / maxSpeedDuration, exponentialSpeed);
            }
            else {
                t = 1f;
            }

            float angle = Mathf.LerpAngle(0, targetRotation, t);
            weaponTransform.rotation = Quaternion.Euler(0f, 0f, angle);

            yield return null;
        }
        weaponTransform.rotation = Quaternion.Euler(0f, 0f, targetRotation);
        attackDamageEnabled = false;
        
        elapsedTime = 0f;

        // Rapidly move weapon back to the resting position
        while (elapsedTime < totalDuration * 0.6f) {
            elapsedTime += Time.deltaTime;
            // The return takes 60% of totalDuration (0.3 s with the default 0.5) and moves at a
            // linear rate.
            float t = elapsedTime / (totalDuration * 0.6f);

            float angle = Mathf.LerpAngle(targetRotation, 0, t);
            weaponTransform.rotation = Quaternion.Euler(0f, 0f, angle);

            yield return null;
        }
        weaponTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
        playerRotate.disableRotate = false;
        isAttacking = false;
    }
}
