/*
 * Each time it is enabled, waits two seconds and then plays the race start end animation.
 */
using UnityEngine;

public class MyTrackStartPanel : MonoBehaviour
{
    private void OnEnable()
    {
        Invoke("ContinueToRace", 2f);
    }

    private void Update()
    {
    }

    private void ContinueToRace()
    {
        InGameUIManager.instance.AnimationHandler.AnimateRaceStartEnd();
    }
}
