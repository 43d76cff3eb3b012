/*
 * Sets the editor manager's MouseOverBlocking flag while the pointer is over this object's
 * collider, and clears it on exit.
 */
using UnityEngine;

namespace RaceCentral.Trackeditor
{
    public class TrackeditorMouseBlocking : MonoBehaviour
    {
        public void OnMouseEnter()
        {
            TrackEditorManager.instance.MouseOverBlocking = true;
        }

        public void OnMouseExit()
        {
            TrackEditorManager.instance.MouseOverBlocking = false;
        }

    }

}
