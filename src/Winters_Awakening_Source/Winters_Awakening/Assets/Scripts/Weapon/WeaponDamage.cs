/*
 * Combines a weapon's handle material, chosen hilt and blade material into three stats, shows them
 * on a stats panel next to the weapon, and pushes them into the player's movement and attack
 * timing while the weapon is held. Run must be called before Update can work: it caches references
 * from the parent object and from the object named "Cyrus", then calls UpdateStats once. Update
 * fills the panel text once, then each frame either applies the stats or, for a weapon on the
 * ground, colours the text by comparing it with the weapon under the player.
 */
using TMPro;
using UnityEngine;

public class WeaponDamage : MonoBehaviour
{
    SpriteRenderer bladeMaterial;
    SpriteRenderer handleMaterial;
    ConstructWeapon constructWeapon;
    PlayerAttack playerAttack;
    PlayerMovement playerMovement;
    BladeDamage bladeDamage;
    GameObject player;
    TextMeshPro damageText;
    TextMeshPro playerSpeedText;
    TextMeshPro attackSpeedText;
    /// <summary>
    /// Set once the panel text has been written, so the text lookups stop running every frame.
    /// </summary>
    bool changedWeaponStats;

    [Header("Weapon Stats")]
    public float attackDamage;
    public float attackSpeed;
    public float playerSpeed;
    private float materialAttackDamageModifier = 0;
    private float materialPlayerSpeedModifier = 0;
    /// <summary>
    /// Green marks a stat higher than the player's current weapon, red a lower one, blue an equal
    /// one.
    /// </summary>
    Color green = new Color32(0, 145, 34, 255);
    Color red = new Color32(198, 44, 63, 255);
    Color blue = new Color32(50, 76, 91, 255);

    /// <summary>
    /// Needs a parent with a ConstructWeapon whose handle has a SpriteRenderer. Calling Run again
    /// runs UpdateStats again, which adds the bonuses a second time.
    /// </summary>
    public void Run()
    {
        constructWeapon = transform.parent.GetComponent<ConstructWeapon>();
        handleMaterial = constructWeapon.handle.GetComponentInChildren<SpriteRenderer>();
        bladeMaterial = gameObject.GetComponent<SpriteRenderer>();
        bladeDamage = gameObject.GetComponent<BladeDamage>();
        player = GameObject.Find("Cyrus");
        playerAttack = player.GetComponent<PlayerAttack>();
        playerMovement = player.GetComponent<PlayerMovement>();
        UpdateStats();
    }
    /// <summary>
    /// Adds onto the current stat values instead of resetting them. Example starting from zero with
    /// hilt 0, a PigIron handle and a Bronze blade: attackDamage becomes 1 + 1 = 2, then 2 +
    /// bladeDamage.attackDamage + 4. playerSpeed becomes -0.5, then -0.5 + 0 +
    /// bladeDamage.playerSpeed.
    /// </summary>
    private void UpdateStats()
    {
        // Reading .material gives an instanced copy whose name ends in " (Instance)". That suffix
        // is stripped so the name can match the cases. A name with no matching case leaves both
        // modifiers at their current values.
        switch (handleMaterial.material.name.Replace(" (Instance)", ""))
        {
            case "Rusty":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "PigIron":
                materialAttackDamageModifier = 1;
                materialPlayerSpeedModifier = 0f;
                break;
            case "Bone":
                materialAttackDamageModifier = 2f;
                materialPlayerSpeedModifier = 1f;
                break;
            case "Bronze":
                materialAttackDamageModifier = 4;
                materialPlayerSpeedModifier = -1f;
                break;
            case "Steel":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Cobalt":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Peridot":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Mithril":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
        }
        // The handle modifiers are only applied inside these cases. A chosenHilt outside 0 to 3
        // adds nothing, not even the handle bonus. Hilt 2 leaves attackSpeed unchanged.
        switch (constructWeapon.chosenHilt)
        {
            case 0:
                attackDamage += 1f + materialAttackDamageModifier;
                attackSpeed += 1.5f;
                playerSpeed += materialPlayerSpeedModifier - .5f;
                break;
            case 1:
                attackDamage += 0 + materialAttackDamageModifier;
                attackSpeed += 4;
                playerSpeed += materialPlayerSpeedModifier;
                break;
            case 2:
                attackDamage += 5 + materialAttackDamageModifier;
                playerSpeed += materialPlayerSpeedModifier - 2.5f;
                break;
            case 3:
                attackDamage += 3 + materialAttackDamageModifier;
                attackSpeed += 2;
                playerSpeed += materialPlayerSpeedModifier - 1.5f;
                break;
        }
        // The blade values overwrite the handle modifiers. This is safe only because the handle
        // values were already used by the hilt switch above.
        switch (bladeMaterial.material.name.Replace(" (Instance)", ""))
        {
            case "Rusty":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "PigIron":
                materialAttackDamageModifier = 2f;
                materialPlayerSpeedModifier = 0;
                break;
            case "Bone":
                materialAttackDamageModifier = 2f;
                materialPlayerSpeedModifier = 0.5f;
                break;
            case "Bronze":
                materialAttackDamageModifier = 4f;
                materialPlayerSpeedModifier = 0;
                break;
            case "Steel":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Cobalt":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Peridot":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
            case "Mithril":
                materialAttackDamageModifier = 0;
                materialPlayerSpeedModifier = 0;
                break;
        }
        // The BladeDamage component on this object supplies the blade's base stats. These are
        // added after the blade material modifier.
        attackDamage = attackDamage + bladeDamage.attackDamage + materialAttackDamageModifier;
        attackSpeed = attackSpeed + bladeDamage.attackSpeed;
        playerSpeed = playerSpeed + materialPlayerSpeedModifier + bladeDamage.playerSpeed;
    }
    void Update()
    {
        // The lookups repeat each frame until DamageText and PlayerSpeedText are both found.
        if (!changedWeaponStats)
        {
            damageText = transform.parent.Find("StatsBackground/DamageText").GetComponent<TextMeshPro>();
            playerSpeedText = transform.parent.Find("StatsBackground/PlayerSpeedText").GetComponent<TextMeshPro>();
            attackSpeedText = transform.parent.Find("StatsBackground/AttackSpeedText").GetComponent<TextMeshPro>();
            if (damageText != null && playerSpeedText != null)
            {
                damageText.text = attackDamage.ToString();
                // Speeds are shown doubled and without their sign. For example, a playerSpeed of
                // -2.5 displays as 5.
                playerSpeedText.text = Mathf.Abs(playerSpeed * 2).ToString();
                attackSpeedText.text = Mathf.Abs(attackSpeed * 2).ToString();
                changedWeaponStats = true;
            }
        }
        if (constructWeapon.isHeld)
        {
            // Base move speed is 9, so a playerSpeed of -2.5 gives 6.5.
            playerMovement.moveSpeed = 9 + playerSpeed;
            // Higher attackSpeed shortens the attack. For example, an attackSpeed of 4 gives 0.5 -
            // 0.2 = 0.3.
            playerAttack.totalDuration = .5f - (attackSpeed / 20);
        }
        else
        {
            // Compares against the first WeaponDamage found under the player. For all three stats,
            // a higher value here shows green and a lower one shows red.
            WeaponDamage playerWeaponDamage = player.transform.GetComponentInChildren<WeaponDamage>();
            if (playerWeaponDamage != null)
            {
                if (playerWeaponDamage.attackDamage < attackDamage)
                {
                    damageText.color = green;
                }
                else if (playerWeaponDamage.attackDamage > attackDamage)
                {
                    damageText.color = red;
                }
                else
                {
                    damageText.color = blue;
                }
                if (playerWeaponDamage.playerSpeed < playerSpeed)
                {
                    playerSpeedText.color = green;
                }
                else if (playerWeaponDamage.playerSpeed > playerSpeed)
                {
                    playerSpeedText.color = red;
                }
                else
                {
                    playerSpeedText.color = blue;
                }
                if (playerWeaponDamage.attackSpeed < attackSpeed)
                {
                    attackSpeedText.color = green;
                }
                else if (playerWeaponDamage.attackSpeed > attackSpeed)
                {
                    attackSpeedText.color = red;
                }
                else
                {
                    attackSpeedText.color = blue;
                }
            }
        }
    }
}
