/*
 * Keeps one camera object alive across scene loads: the first instance persists and any later copy
 * destroys itself in Awake.
 */
using UnityEngine;

public class CameraSingletonManager : MonoBehaviour
{
    private static CameraSingletonManager instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
