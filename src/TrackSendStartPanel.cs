/*
 * On enable, fills the translatable text with the send track's lap value, then after three seconds
 * starts the screen transition to the race.
 */
using UnityEngine;

public class TrackSendStartPanel : MonoBehaviour
{
    public MapPreviewManager MapPreview;
    public TranslatableItem TextTI;

    private void OnEnable()
    {
        TextTI.SetParameter(GameManager.SendTrackValues.GetTrackLaps);
        Invoke("ContinueToRace", 3f);
    }

    private void ContinueToRace()
    {
        InGameUIManager.instance.StartScreenTransitionToRace();
    }
}
