/*
 * Reports this object to the editor manager as the current mouse-over target whenever the pointer
 * enters its collider.
 */
using UnityEngine;
using RaceCentral.Trackeditor;

public class MouseOverChecker : MonoBehaviour {

	public void OnMouseEnter() {
		TrackEditorManager.instance.MouseOverObj = gameObject;
	}
}
