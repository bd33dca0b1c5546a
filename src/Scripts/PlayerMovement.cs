/*
 * Drives the persistent player character. It reads movement each frame, moves the Rigidbody2D in
 * FixedUpdate, and handles dodge, interaction, cursor lock and frame-rate cycling from input
 * actions. Pressing Interact raises isInteractPressed for up to 0.3 s, and whichever weapon,
 * staircase or potion trigger is overlapped in that window acts on it in OnTriggerStay2D.
 * PlayerRotate and PlayerAttack read the public moveInput, mouseDisabled and activeWeapon fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    public float moveSpeed = 5f;

    private RoomManager roomManager;

	private static PlayerMovement instance;
    private InputSystem_Actions inputActions;
    public Animator animator;
    private Rigidbody2D rb;
    public GameObject weaponHolder;

    private InputAction move;
    private InputAction interact;
    private InputAction mouseDisable;
    private InputAction dodge;
    
    public Vector2 moveInput;
    private bool canInteract = true;
    /// <summary>
    /// Turned off on the first staircase interaction, so repeated OnTriggerStay2D calls cannot call
    /// LoadNewDungeon again while it stays false.
    /// </summary>
    public bool staircaseInteraction = true;
    private bool isDodging = false;
    /// <summary>
    /// Latches the dodge input until DodgeCooldown clears it. A press in the first 0.9 s of a dodge
    /// is dropped, and one in the last 0.1 s fires as soon as the cooldown ends.
    /// </summary>
    private bool isDodgePressed = false;
    private bool dodgeCooldown = false;
	private bool isInteractPressed = false;
    private bool potionDrinking = false;
    public bool mouseDisabled = false;
    private bool isHoldingWeapon = false;
    public GameObject activeWeapon;
    private InputAction fpsToggle;

    /// <summary>
    /// Cycled by the FPS toggle in the order Uncapped, 60, 30.
    /// </summary>
    private enum FPSMode { Uncapped, FPS60, FPS30 }
    private FPSMode currentMode = FPSMode.Uncapped;

    private void Awake()
    {
		// For carrying data between scenes
		if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject); // Ensure only one player exists
        }

        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        inputActions = new InputSystem_Actions();
        rb = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        move = inputActions.Player.Move;
        move.Enable();

        interact = inputActions.Player.Interact;
        interact.Enable();
        // started fires on the initial press, so holding the key does not repeat the interaction.
        interact.started += Interact;

        mouseDisable = inputActions.Player.DisableMouse;
        mouseDisable.Enable();
        mouseDisable.performed += DisableMouse;

        dodge = inputActions.Player.Dodge;
        dodge.Enable();
        // The dodge is not run here; FixedUpdate consumes the flag so the impulse is applied on a
        // physics step.
        dodge.performed += ctx => isDodgePressed = true;

        fpsToggle = inputActions.Player.FPSToggle;
        fpsToggle.Enable();
        fpsToggle.performed += OnToggleFPS;
    }

    private void OnDisable()
    {
        move?.Disable();
        interact?.Disable();
        mouseDisable?.Disable();
        dodge?.Disable();
        fpsToggle?.Disable();

        if (fpsToggle != null)
            fpsToggle.performed -= OnToggleFPS;
    }

    private void Update()
    {
        // Stored in a public field that FixedUpdate and PlayerRotate both read.
        moveInput = move.ReadValue<Vector2>();
        if (mouseDisabled) {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        } else {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }

    private void FixedUpdate()
    {
        // While dodging, MovePosition is skipped so the impulse velocity from PerformDodge moves
        // the body.
        if (!isDodging)
        {
            // With moveSpeed 5 and Unity's default 0.02 s fixed step, full input moves the body
            // 0.1 units per step.
            Vector2 move = moveSpeed * Time.fixedDeltaTime * moveInput;
            // Chooses walking or idle from whether this step's displacement is non-zero, switching
            // instantly with a zero-length crossfade.
            animator.CrossFade(move.sqrMagnitude > 0f ? "CyrusWalkingV2" : "CyrusIdleV2", 0f);
            rb.MovePosition(rb.position + move);
        }

        // Handle dodge input
        if (isDodgePressed && !dodgeCooldown)
        {
            // dodgeCooldown turns true inside this call and stays true for 1 s, so each press
            // starts at most one dodge.
            PerformDodge();
        }
    }

    private void PerformDodge()
    {
        isDodging = true;
        animator.CrossFade("CyrusDodge", 0f);

        // Determine dodge direction
        Vector2 dodgeDir = moveInput.sqrMagnitude > 0f
            ? moveInput.normalized
            : new Vector2(Mathf.Sign(transform.localScale.x), 0f);

        // Kill any existing velocity
        rb.linearVelocity = Vector2.zero;
        // Velocity is zeroed first so every dodge has the same strength. The impulse is 2.5 ×
        // moveSpeed (12.5 at speed 5), along the input or along the facing sign when standing
        // still.
        rb.AddForce(dodgeDir * (moveSpeed * 2.5f), ForceMode2D.Impulse);

        // Animation length is 0.3f
        StartCoroutine(DodgeCooldown());
    }

    /// <summary>
    /// Timeline after a dodge: normal movement returns at 0.3 s, the stored press is cleared at 0.9
    /// s, and a new dodge is allowed at 1.0 s.
    /// </summary>
    private IEnumerator DodgeCooldown()
    {
        dodgeCooldown = true;
        yield return new WaitForSeconds(0.3f);
        isDodging = false;

        yield return new WaitForSeconds(0.6f); // Wait time
        isDodgePressed = false;

        yield return new WaitForSeconds(0.1f);
        dodgeCooldown = false;
        isDodging = false;
    }

    private void DisableMouse(InputAction.CallbackContext context) {
        // Each press flips the flag, and Update applies the matching cursor visibility and lock
        // every frame.
        mouseDisabled = !mouseDisabled;
        
    }
	
	private void Interact(InputAction.CallbackContext context) {
        // A press is ignored while the previous press's 0.3 s window is still open.
        if (canInteract && !isInteractPressed) {
		    canInteract = false;
            isInteractPressed = true;
            StartCoroutine(ResetInteract());
        }
    }

    IEnumerator ResetInteract() {
        yield return new WaitForSeconds(0.3f);
        canInteract = true;
        isInteractPressed = false;
    }

	private void OnTriggerStay2D(Collider2D other) {
		if (other.CompareTag("Weapon") && isInteractPressed) {
            // Trigger callbacks repeat every physics step while overlapping, so the flag is
            // cleared here to make one press swap only one weapon.
            isInteractPressed = false;
            if (isHoldingWeapon) { // Putting down current weapon
                // Drops the current weapon: it is detached and moved into the active scene,
                // because as a child of this DontDestroyOnLoad player it belonged to that scene.
                // It is then reset upright and unflipped, and made pickable again.
                activeWeapon.transform.parent = null;
                SceneManager.MoveGameObjectToScene(activeWeapon, SceneManager.GetActiveScene());
                activeWeapon.transform.localScale = new Vector3(1, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);
                activeWeapon.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                activeWeapon.GetComponent<BoxCollider2D>().enabled = true;

                // Make it shootable by elite
                activeWeapon.GetComponent<ConstructWeapon>().isHeld = false;
            }


            // The picked-up weapon snaps to weaponHolder's position and becomes a child of the
            // player, so it follows and flips with the player. Its collider is turned off so it no
            // longer triggers pickup.
            other.transform.position = weaponHolder.transform.position;
            other.transform.parent = transform;
            activeWeapon = other.gameObject;
            activeWeapon.GetComponent<BoxCollider2D>().enabled = false;

            // Flip weapon if needed
            if (transform.localScale.x == 1) {
                // While the player's x scale is 1, the weapon's x scale is set to -1; facing -1
                // leaves the weapon's scale unchanged.
                activeWeapon.transform.localScale = new Vector3(transform.localScale.x * -1, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);
            }

            activeWeapon.GetComponent<ConstructWeapon>().isHeld = true;

            isHoldingWeapon = true;
        }
        else if (other.CompareTag("Staircase") && isInteractPressed && staircaseInteraction) {
            isInteractPressed = false;
            staircaseInteraction = false;
            // Looks up the RoomManager object again and calls LoadNewDungeon on its
            // SingletonManager component.
            GameObject.Find("RoomManager").GetComponent<SingletonManager>().LoadNewDungeon();
        }
        else if (other.CompareTag("HealthPotion") && isInteractPressed && !potionDrinking) {
            // Blocks drinking another potion for 1 s, which ResetPotionDrink then lifts.
            potionDrinking = true;
            Destroy(other.gameObject);
            PlayerHealth playerHealth = gameObject.GetComponent<PlayerHealth>();
            // Heals 25, capped at 100: at 90 health a potion gives 100, not 115.
            playerHealth.health += 25;
            if (playerHealth.health > 100) {
                playerHealth.health = 100;
            }
            StartCoroutine(ResetPotionDrink());
        }
	}

    IEnumerator ResetPotionDrink() {
        yield return new WaitForSeconds(1f);
        potionDrinking = false;
    }

    void OnToggleFPS(InputAction.CallbackContext context)
    {
        // Advances with wrap-around: Uncapped, then FPS60, then FPS30, then back to Uncapped.
        currentMode = (FPSMode)(((int)currentMode + 1) % 3);
        switch (currentMode)
        {
            case FPSMode.Uncapped:
                // vSyncCount must be 0 for targetFrameRate to apply, and -1 requests the
                // platform's default rate.
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = -1;
                break;
            case FPSMode.FPS60:
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
                break;
            case FPSMode.FPS30:
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 30;
                break;
        }
    }
}
