/*
 * Keeps one persistent manager that runs the loading fade between dungeon levels. The first
 * instance survives scene loads and later ones are destroyed. LoadNewDungeon first fades the
 * loading image to opaque. It then reloads the scene with depth and counters reset and, in
 * parallel, fades back once RoomManager reports loadPlayer, holding the player at a fixed spot
 * until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SingletonManager : MonoBehaviour
{
    [SerializeField] private RoomManager roomManager;
    [SerializeField] private MaterialHolder materialHolder;
    private Image loadingScreen;
    private GameObject player;
    private GameObject compilingText;
    private static SingletonManager instance;
    private bool currentDepthReset;
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        // These lookups use exact object names, and the paths must match the camera's canvas
        // hierarchy.
        player = GameObject.Find("Cyrus");
        GameObject mainCamera = GameObject.Find("Main Camera");
        loadingScreen = mainCamera.transform.Find("Canvas/LoadingScreen").GetComponent<Image>();
        compilingText = mainCamera.transform.Find("Canvas/Compiling").gameObject;
        // On first load, the same fade waits for generation of the initial dungeon.
        StartCoroutine(FadeIn());
    }

    public void LoadNewDungeon()
    {
        StartCoroutine(FadeOut()); 
    }
    private IEnumerator FadeOut()
    {
        float duration = 1f; // Adjust the duration of the fade as needed
        float elapsedTime = 0f;

        Color color = loadingScreen.color;
        color.a = 0f;
        loadingScreen.color = color;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            loadingScreen.color = color;
            yield return null;
        }

        // Ensure the image is fully opaque at the end
        color.a = 1f;
        loadingScreen.color = color;
        // FadeIn and ResetVariables run concurrently: the reset reloads the scene while FadeIn
        // waits one second before watching loadPlayer.
        compilingText.SetActive(true);


        StartCoroutine(FadeIn());
        StartCoroutine(ResetVariables());            
    }
    private IEnumerator FadeIn()
    {
        float duration = 1f;

        Color color = loadingScreen.color;
        color.a = 0f;

        yield return new WaitForSeconds(1);
        // Cleared so that a true value left over from the previous level cannot end the wait
        // early.
        roomManager.loadPlayer = false;
        while(!roomManager.loadPlayer) //are cordinates for opening room
        {
            // The player is put back every frame until generation completes.
            player.transform.position = new Vector3(-3,0,0);
            yield return null;
        }
        player.GetComponent<PlayerMovement>().staircaseInteraction = true; 
        compilingText.SetActive(false);

        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(1f, 0f, elapsedTime / duration);
            loadingScreen.color = color;
            yield return null;
        }

        // Ensure the image is fully transparent at the end
        color.a = 0f;
        loadingScreen.color = color;
    }

    IEnumerator ResetVariables()
    {
        // Guarded by currentDepthReset, so depth rises only once per load even if this runs again
        // within the next second.
        ResetCurrentDepth(); 
        roomManager.currentRooms = 0;
        StartCoroutine(ResetRoomManagerPlacement());
        // The scene reloads while this object persists; ResetRoomManagerPlacement restores the
        // placement flags 0.5 s later.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        yield return new WaitForSeconds(1);
        currentDepthReset = false;
    }
    private void ResetCurrentDepth()
    {
        if(currentDepthReset)
        {
            return;
        }
        currentDepthReset = true;
        materialHolder.currentDepth ++;
        // Complexity rises only on odd depths: going from depth 2 to 3 raises it, for example,
        // from 10 to 11, while 3 to 4 leaves it unchanged.
        if(materialHolder.currentDepth % 2 == 1)
        {
            roomManager.dungeonComplexity ++;
        }
    }

    IEnumerator ResetRoomManagerPlacement()
    {
        yield return new WaitForSeconds(0.5f);
        roomManager.placingRooms = true;
        roomManager.changePlacingRooms = false;
    }
}
