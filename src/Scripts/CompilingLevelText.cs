/*
 * Animates a loading label by cycling one, two and three trailing dots, advancing once every
 * phaseInterval seconds.
 */
using UnityEngine;
using TMPro;

public class CompilingLevelText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textComponent;

    private int phase = 1;
    private float timer = 0f;
    public float phaseInterval;

    void OnEnable()
    {
        timer = 0f;
        textComponent.text = "Compiling Level.";
        phase = 1;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= phaseInterval)
        {
            textComponent.text = "Compiling Level" + new string('.', phase);
            // phase runs 1, 2, 3, 1; OnEnable already shows one dot, so the first tick shows one
            // dot again before moving to two.
            phase = (phase % 3) + 1;
            timer = 0f;
        }
    }
}
