/*
 * Pinch zoom for the track editor. With exactly two touches and no popup or dialog open, the
 * change in world distance between the fingers moves the camera transform along local z. The
 * movement keeps going and is damped toward zero over later frames. Local z is clamped to the
 * range MIN_SCALE to MAX_SCALE every frame.
 */
using UnityEngine;
using RaceCentral.UI;

public class TrackeditorZoomControl : MonoBehaviour {
	private const float ZOOM_SPEED = 0.05f;
	private const float MOVE_SPEED = 100f;
	public Transform CameraTrans;
	public const float MIN_SCALE = -30;
	public const float MAX_SCALE = 60;

	private Touch touchZero;
	private Touch touchOne;

	private Vector2 oldTouchPositionZero;
	private Vector2 oldTouchPositionOne;
	private Vector3 newPosition = Vector2.zero;

	private Vector3 pinchVelocity;
	private Vector3 pinchTranslate;

	private Vector2 touchZeroPrevPos;
	private Vector2 touchOnePrevPos;
	private Vector2 touchZeroCurrentPos;
	private Vector2 touchOneCurrentPos;
	private Vector2 oldCursor;
	private bool firstFrame;

	private float prevTouchDeltaMag;

	void Update () {
		Vector2 touchCentroid = Vector2.zero;
		if (Input.touchCount == 2) {
			if (!PopupManager.instance.IsPopUpOpen && !TrackEditorUIManager.instance.isDialogOpen) {
				// Store both touches.
				touchZero = Input.GetTouch (0);
				touchOne = Input.GetTouch (1);

				touchZeroCurrentPos = Camera.main.ScreenToWorldPoint (touchZero.position);
				touchOneCurrentPos = Camera.main.ScreenToWorldPoint (touchOne.position);
				touchCentroid = Camera.main.ScreenToViewportPoint ((touchOne.position + touchZero.position) * 0.5f);

				float touchDeltaMag = (touchZeroCurrentPos - touchOneCurrentPos).magnitude;

				// Seeding with the current distance makes a new pinch start with no change,
				// instead of reacting to the last pinch's distance.
				if (firstFrame) {
					prevTouchDeltaMag = touchDeltaMag;
					firstFrame = false;
				}

				// Positive when the fingers move together, negative when they spread.
				float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

				// A move is queued only if the predicted z stays between the limits.
				if (CameraTrans.localPosition.z - deltaMagnitudeDiff * ZOOM_SPEED > MIN_SCALE) {
					if (CameraTrans.localPosition.z - deltaMagnitudeDiff * ZOOM_SPEED < MAX_SCALE) {
						// The offset is along z only: (localScale.y − d·0.05)·(−d·0.05). With
						// localScale.y 1 and d = 2 this is 0.9 × −0.1 = −0.09, and MOVE_SPEED
						// turns it into a −9 step.
						newPosition = new Vector3 (0, 0, CameraTrans.localScale.y - deltaMagnitudeDiff * ZOOM_SPEED) * -(deltaMagnitudeDiff * ZOOM_SPEED);
					}
				}

				touchZeroPrevPos = touchZeroCurrentPos;
				touchOnePrevPos = touchOneCurrentPos;
				prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			}
		} else {
			firstFrame = true;
		}
		if (newPosition != Vector3.zero) {
			CameraTrans.localPosition += newPosition * MOVE_SPEED;
			// SmoothDamp eases the offset to zero over about 0.25 s, so the camera keeps gliding
			// after the fingers stop. pinchTranslate carries the damping velocity between frames.
			newPosition = Vector3.SmoothDamp(newPosition, Vector3.zero, ref pinchTranslate, 0.25f);
		}

		// This clamp runs every frame, touches or not.
		if (CameraTrans.localPosition.z < MIN_SCALE) {
			CameraTrans.localPosition = new Vector3 (CameraTrans.localPosition.x, CameraTrans.localPosition.y, MIN_SCALE);
		} else if (CameraTrans.localPosition.z > MAX_SCALE ) {
			CameraTrans.localPosition = new Vector3 (CameraTrans.localPosition.x, CameraTrans.localPosition.y, MAX_SCALE);
		}
	}
}
