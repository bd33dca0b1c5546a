/*
 * Turns a room into a locked combat encounter the first time the player walks into its trigger. On
 * entry the trigger switches off, the gates appear, and one of two serialized layouts (vertical or
 * horizontal) is picked with even odds. Each Group in that layout gets one randomly chosen enemy
 * prefab, spawned at all of the group's positions. Spawned enemies are tracked in aliveEnemies,
 * and a per-frame coroutine drops destroyed ones until none remain, then destroys this spawner.
 * RoomArtGenerator polls playerEntered to light the room's torches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnerCollider : MonoBehaviour
{
    /// <summary>
    /// Detects the player, and is disabled on first entry so the encounter can start only once.
    /// </summary>
    [SerializeField] private BoxCollider2D boxCollider2D;
    [SerializeField] private GameObject gates;

    public List<Group> verticalGroup = new List<Group>();
    public List<Group> horizontalGroup = new List<Group>();
    private List<GameObject> aliveEnemies = new List<GameObject>();
    private RoomManager roomManagerScript;
    private GameObject roomManager;
    private MaterialHolder materialHolder;
    private List<GameObject> enemyGroup;

    public int roomDifficulty = 0;
    /// <summary>
    /// Set on entry and read every frame by RoomArtGenerator.SpawnTorches.
    /// </summary>
    public bool playerEntered = false;

    void Start()
    {
        // The lookup is by exact object name, and both RoomManager and MaterialHolder must be on
        // that object.
        roomManager = GameObject.Find("RoomManager");
        roomManagerScript = roomManager.GetComponent<RoomManager>();
        materialHolder = roomManager.GetComponent<MaterialHolder>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            playerEntered = true;
            boxCollider2D.enabled = false;
            gates.SetActive(true);
            ChooseEnemies();
        }
    }

    private void ChooseEnemies()
    {
        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1 and each
        // layout has a 50% chance.
        if(Random.Range(0, 2) == 0)
        {
            VerticalGroup(); 
            return; 
        }
        else
        {
            HorizontalGroup();
        }
    }
    private void VerticalGroup()
    {
        enemyGroup = new List<GameObject>(verticalGroup.Count);

        // One prefab is drawn per group, with repeats allowed, so enemyGroup[i] lines up with
        // verticalGroup[i]; RoomManager.enemies needs at least one entry.
        for(int i = 0; i < verticalGroup.Count; i ++)
        {
            int selection = Random.Range(0, roomManagerScript.enemies.Count);
            enemyGroup.Add(roomManagerScript.enemies[selection]);
        }

        for(int i = 0; i < verticalGroup.Count; i ++)
        {
            // Every position in a group gets the same prefab: a group with three positions spawns
            // three copies of one enemy type.
            for(int o = 0; o < verticalGroup[i].spawnPositions.Count; o++)
            {
                // This null entry is removed on UpdateGates' first pass, so only the real
                // reference added below keeps the room locked.
                aliveEnemies.Add(null);
                GameObject newEnemy = Instantiate(enemyGroup[i], verticalGroup[i].spawnPositions[o].transform.position, Quaternion.identity);

                // Compares the prefab's name rather than the clone's, because Unity adds a (Clone)
                // suffix to instantiated copies.
                if(enemyGroup[i].name == "Vampire")
                {
                    VampireAI vampireAI = newEnemy.GetComponent<VampireAI>();
                    // The spawner's own position serves as the room centre, since RoomArtGenerator
                    // instantiates the spawner at its own position.
                    vampireAI.roomCenter = new Vector2(transform.position.x, transform.position.y);
                    vampireAI.Run();
                }

                // Health scaling combines this room's difficulty with the dungeon depth shared
                // through MaterialHolder.
                newEnemy.GetComponent<EnemyHealth>().HealthScale(roomDifficulty, materialHolder.currentDepth);
                aliveEnemies.Add(newEnemy);
            }
        }
        // Started only after every enemy exists, so the list cannot empty out before spawning
        // finishes.
        StartCoroutine(UpdateGates());
    }
    private void HorizontalGroup()
    {
        // Same procedure as VerticalGroup, applied to the horizontal layout.
        enemyGroup = new List<GameObject>(horizontalGroup.Count);

        for(int i = 0; i < horizontalGroup.Count; i ++)
        {
            int selection = Random.Range(0, roomManagerScript.enemies.Count);
            enemyGroup.Add(roomManagerScript.enemies[selection]);
        }

        for(int i = 0; i < horizontalGroup.Count; i ++)
        {
            for(int o = 0; o < horizontalGroup[i].spawnPositions.Count; o++)
            {
                aliveEnemies.Add(null);
                GameObject newEnemy = Instantiate(enemyGroup[i], horizontalGroup[i].spawnPositions[o].transform.position, Quaternion.identity);

                if(enemyGroup[i].name == "Vampire")
                {
                    VampireAI vampireAI = newEnemy.GetComponent<VampireAI>();
                    vampireAI.roomCenter = new Vector2(transform.position.x, transform.position.y);
                    vampireAI.Run();
                }

                newEnemy.GetComponent<EnemyHealth>().HealthScale(roomDifficulty, materialHolder.currentDepth);
                aliveEnemies.Add(newEnemy);
            }
        }
        StartCoroutine(UpdateGates());
    }

    /// <summary>
    /// Polls once per frame. Unity's overloaded == treats destroyed objects as null, and that is
    /// how kills are detected without any callback.
    /// </summary>
    IEnumerator UpdateGates()
    {
        // Continue checking while there are alive enemies in the list.
        while (aliveEnemies.Count > 0)
        {
            // Iterate backwards to safely remove items during iteration.
            for (int i = aliveEnemies.Count - 1; i >= 0; i--)
            {
                if (aliveEnemies[i] == null) // Check if the enemy has been destroyed.
                {
                    aliveEnemies.RemoveAt(i); // Remove the destroyed enemy from the list.
                }
            }

            // Wait a frame before checking again.
            yield return null;
        }

        // All enemies are defeated, destroy the spawner and its gates.
        Destroy(this.gameObject);
    }
}
