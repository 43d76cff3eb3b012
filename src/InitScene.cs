/*
 * Runs once when the scene wakes: it marks the game as initialized, then reads saved tutorial
 * flags from PlayerPrefs to decide whether to spawn the tutorial object. Keys that were never
 * saved read as 0, so a fresh install counts every tutorial step as unfinished.
 */
using UnityEngine;

public class InitScene: MonoBehaviour
{
    public GameObject TutorialObject;

    /// <summary>
    /// SplashScene.Start reads this flag and loads InitScene while it is still false.
    /// </summary>
    public static bool Initialized{get; private set;}

    void Awake()
    {
        Initialized = true;

        int isTutorialStated = PlayerPrefs.GetInt("TUTORIAL_STARTED");

        int tutorialTutorialDone = PlayerPrefs.GetInt("TUTORIAL_DONE");
        int tutorialTrackEditorDone = PlayerPrefs.GetInt("TUTORIAL_TRACKEDITOR_DONE");
        int tutorialTourProgressDone = PlayerPrefs.GetInt("KEY_TUTORIAL_TOUR_PROGRESS_DONE");
        int tutorialGarageDone = PlayerPrefs.GetInt("KEY_TUTORIAL_GARAGE_DONE");

        if (isTutorialStated != 0 || (isTutorialStated == 0))
        {
            // A 0 here means the main tutorial is unfinished, so the object is spawned whatever
            // the other flags say.
            if (tutorialTutorialDone == 0)
            {
                Instantiate(TutorialObject);
            }
            else
            {
                if (tutorialGarageDone == 0)
                {
                    // indication of previous design, lets do it default
                    PlayerPrefs.SetInt("KEY_TUTORIAL_GARAGE_DONE", 1);
                }

                // Once the main tutorial is done, the object is still spawned while either the
                // tour progress step or the track editor step is unfinished.
                if (tutorialTourProgressDone == 0 || tutorialTrackEditorDone == 0)
                {
                    Instantiate(TutorialObject);
                }
            }
        }
    }
}
