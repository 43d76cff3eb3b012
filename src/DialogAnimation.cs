using DG.Tweening;
using UnityEngine;

/// <summary>
/// Opens a small dialog by scaling it up and closes it by scaling it down.
/// </summary>
public class DialogAnimation
{
    public float Duration = 0.2f;

    public void Show(GameObject dialog)
    {
        dialog.transform.localScale = Vector3.zero;
        dialog.transform.DOScale(1f, Duration);
    }

    /// <summary>
    /// The callback runs once the dialog has shrunk.
    /// </summary>
    public void Hide(GameObject dialog, TweenCallback callback)
    {
        dialog.transform.DOScale(0f, Duration).OnComplete(callback);
    }
}
