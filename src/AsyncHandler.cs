/*
 * Keeps one AsyncHandler alive across scene loads and hands it out through a static instance found
 * lazily in the scene.
 */
using UnityEngine;

public class AsyncHandler : MonoBehaviour
{
    private static AsyncHandler _instance;
    public static AsyncHandler instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AsyncHandler>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
