/*
 * Runs the title menu buttons: StartGame shows the loading image and fades it to opaque over one
 * second, then loads the next scene in build order; Quit closes the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
    [SerializeField] private Image loadingScreen;
    public void StartGame()
    {
        loadingScreen.enabled = true;
        StartCoroutine(FadeOut());
    }

    public void Quit()
    {
        Application.Quit();
    }

    private IEnumerator FadeOut()
    {
        float duration = 1.0f; // Adjust the duration of the fade as needed
        float elapsedTime = 0.0f;

        Color color = loadingScreen.color;
        color.a = 0.0f;
        loadingScreen.color = color;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(0.0f, 1.0f, elapsedTime / duration);
            loadingScreen.color = color;
            yield return null;
        }

        // Ensure the image is fully opaque at the end
        color.a = 1.0f;
        loadingScreen.color = color;


        // Relies on the game scene directly following this one in the build settings.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
