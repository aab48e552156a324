/*
 * Marks its own game object to survive scene loads, from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        Object.DontDestroyOnLoad(gameObject);
    }

    void Start() { }
}
