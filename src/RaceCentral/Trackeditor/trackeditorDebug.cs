/*
 * Draws three debug boxes in the top-left corner with the screen width, the screen height and the
 * mouse position, but only while GameManager.debugMode is set.
 */
using UnityEngine;
using RaceCentral;

namespace RaceCentral.Trackeditor {
public class trackeditorDebug : MonoBehaviour {

	void OnGUI()
	{
		if (GameManager.debugMode) {
			GUI.Box(new Rect(0, 0, 200, 50), "ScreenWidth: " + Screen.width.ToString());
			GUI.Box(new Rect(0, 50, 200, 50), "ScreenHeight: " + Screen.height.ToString());
			GUI.Box(new Rect(0, 100, 200, 50), "mouseposition: " + Input.mousePosition);
		}
	}

}

}
