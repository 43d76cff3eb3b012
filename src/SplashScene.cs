/*
 * Caps the frame rate at 60 and loads InitScene if it has not run yet. After three seconds it
 * starts loading the menu scene.
 */
using UnityEngine;
using System.Collections;

public class SplashScene: MonoBehaviour
{
    private float timeOut;
    private bool isPro;

    void Awake()
    {
        isPro = true;
        Application.targetFrameRate = 60;
    }

	void Start() 
	{
		if (!InitScene.Initialized)
		{
			GameManager.LoadScene("InitScene", true);
		}

        // Invoke looks up DelayedStart by its string name, so renaming that method would stop the
        // call.
        Invoke("DelayedStart", 3f);
	}

    void DelayedStart()
    {
        if (isPro)
        {
           StartCoroutine(AsyncStart()); 
        }
        else
        {
            GameManager.LoadScene(RaceCentral.Enums.MENUSCENE, false);
        }
    }

    IEnumerator AsyncStart()
    {
        GameManager.LoadSceneAsync(RaceCentral.Enums.MENUSCENE, false);

        yield return null;
    }


    void HackStart()
    {
        GameManager.LoadScene("SplashScene", false);
    }
}
