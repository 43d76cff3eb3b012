/*
 * Coroutines that ramp Time.timeScale down to a floor or up to a target, measured in real time;
 * the object survives scene loads.
 */
using UnityEngine;
using System.Collections;

public class BulletTime : MonoBehaviour {

    private static BulletTime _instance;
    public static BulletTime Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BulletTime>();
            }
            return _instance;
        }
    }
    private Coroutine _coroutine;

	// Use this for initialization
	void Awake () 
    {
        DontDestroyOnLoad(gameObject);
	}
	
    /// <summary>
    /// Raises the scale by unscaledDeltaTime times slowmoFactor each frame until it passes
    /// resumeScale, then sets it exactly; from 0.5 with factor 2 this takes about 0.25 real
    /// seconds.
    /// </summary>
    public IEnumerator SmoothResume(float slowmoFactor, float resumeScale = 1f)
    {
        bool running = false;
        float scale = Time.timeScale;
        while (!running)
        {
            scale += Time.unscaledDeltaTime * slowmoFactor;
            Time.timeScale = scale;
            if (scale > resumeScale)
            {
                running = true;
                Time.timeScale = resumeScale;
            }
            yield return null;
        }
    }

    public IEnumerator Slowmo(float slowmoFactor, float minTimeScale = 0.5f)
    {
        bool running = false;
        float scale = Time.timeScale;
        while (!running)
        {
            scale -= Time.unscaledDeltaTime * slowmoFactor;
            // Only positive values are written, so this never sets the scale to zero or below.
            if (scale > 0f)
            {
                Time.timeScale = scale;
            }
            // Stops at minTimeScale; from 1 with factor 1 and the default 0.5, this takes about
            // half a real second.
            if (scale < minTimeScale)
            {
                running = true;
                Time.timeScale = minTimeScale;

            }
            yield return null;
        }
    }
}
