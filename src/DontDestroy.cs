/*
 * Keeps its game object alive across scene loads, marking it in Start rather than in Awake.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

}
