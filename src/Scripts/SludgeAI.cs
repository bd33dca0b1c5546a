/*
 * Moves a sludge enemy straight toward the player each physics step, mirroring it to face the
 * player. Every few seconds it plays a spit attack. The spit coroutine starts the SlimeSpit
 * animation and then waits until spawnSpit is set, which SpitBoolean does, before creating the
 * projectile.
 */
using System.Collections;
using UnityEngine;

public class SludgeAI : MonoBehaviour
{
    [SerializeField]
    private GameObject spit;
    public bool spawnSpit = false;
    public Animator animator;
    private GameObject player;
    private Rigidbody2D rb;
    public float moveSpeed;


    void Start()
    {
        player = GameObject.Find("Cyrus");
        rb = this.gameObject.GetComponent<Rigidbody2D>();
        StartCoroutine(SpawnSpit());
    }

    void FixedUpdate() {
        // x scale is 1 while the player is to the left and -1 otherwise.
        if (player.transform.position.x < this.gameObject.transform.position.x) {
            transform.localScale = new Vector3(1, transform.localScale.y, transform.localScale.x);
        }
        else {
            transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.x);
        }
        Vector2 direction = ((Vector2)player.transform.position - rb.position).normalized;
        rb.MovePosition(rb.position + moveSpeed * Time.fixedDeltaTime * direction);
    }

    void SpitBoolean () {
        spawnSpit = true;
    }

    private IEnumerator SpawnSpit() {
        while (true) {
            // The int overload of Random.Range excludes its maximum, so the pause is 3, 4 or 5
            // seconds.
            float waitTime = Random.Range(3, 6);
            yield return new WaitForSeconds(waitTime);
            
            // Start slime spit animation
            animator.CrossFade("SlimeSpit", 0f);
            // Polls every frame; until spawnSpit becomes true, no spit is created and this loop
            // does not continue.
            while (!spawnSpit) {
                yield return null;
            }
            spawnSpit = false;
            // The spit spawns at the body's position, and SludgeSpitDamage aims it at the player
            // on its own.
            Instantiate(spit, rb.position, Quaternion.identity);


            // Wait for animation to finish
            while (animator.GetCurrentAnimatorStateInfo(0).IsName("SlimeSpit") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }
            // Returns to walking once SlimeSpit has played through (normalizedTime reaching 1) or
            // another state has taken over.
            animator.CrossFade("SlimeWalking", 0f);
        }
    }


}
