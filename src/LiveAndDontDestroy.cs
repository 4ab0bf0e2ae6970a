/*
 * Keeps this object alive across scene loads by calling DontDestroyOnLoad.
 */
using UnityEngine;

public class LiveAndDontDestroy : MonoBehaviour {

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
