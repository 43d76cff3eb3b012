/*
 * Pans the track editor's grid camera with a one-finger drag, keeps momentum after release and
 * pulls the camera back when it leaves the MinPosition–MaxPosition box. Update turns the touch
 * position into a world cursor through UICamera and smooths a velocity from the cursor delta. It
 * then moves GridCameraParent by that velocity, scaled by a sensitivity that grows as the camera
 * moves farther back. OnMouseDown and OnMouseUp toggle isDragging. Panning pauses while a popup or
 * dialog is open or a block is being dragged.
 */
using UnityEngine;
using RaceCentral.Trackeditor;
using RaceCentral.UI;

public class GridScroll : MonoBehaviour {

	public float Sensitivity = 3.0f;
	public float SensChangeSpeed = 0.002f;
	float xSpeed;
	float ySpeed;
	const float RETURNSPEED = 20f;
	float refXSpeed;
	float refYSpeed;

	public float SizeChange = 40;
	[Header( "5X5 Grid Limit" )]
	public Vector2 MaxPosition = new Vector2( 6000, -45 );
	[Header( "5X5 Grid Limit" )]
	public Vector2 MinPosition = new Vector2( 90, -5200 );

	Vector3 cursor;
	Vector3 oldCursor;

	bool isDragging;
	/// <summary>
	/// Set false whenever a touch begins or ends. The next frame with a different cursor only syncs
	/// oldCursor, so the first delta never spans a stale position.
	/// </summary>
	bool IsFirstFrameCheck;
	/// <summary>
	/// Example: with z at -940, z - 60 is -1000, giving 3 + 1000 * 0.002 = 5.
	/// </summary>
	float CalculatedSens {
		get {
			float z = GridCameraParent.transform.localPosition.z - 60;
			return Sensitivity + ( -( z ) * SensChangeSpeed );
		}
	}

	public Transform GridCameraParent;

	public Camera UICamera;

	// Update is called once per frame
	void Update( ) {

		// Stays zero unless exactly one finger is moving or resting.
		Vector2 touchPoint = Vector2.zero;

		if ( Input.touchCount == 1 ) {        //Checking if there is 1 finger on screen
            if ( Input.touches[ 0 ].phase == TouchPhase.Moved || Input.touches[ 0 ].phase == TouchPhase.Stationary ) {
                touchPoint = Input.GetTouch( 0 ).position;
            }
        }

       

        if ( Input.touchCount == 1 && Input.touches[ 0 ].phase == TouchPhase.Began ) {
            IsFirstFrameCheck = false;
        } else if (Input.touchCount == 2 && ( Input.touches[ 0 ].phase == TouchPhase.Ended || Input.touches[ 1 ].phase == TouchPhase.Ended ) ) {
            IsFirstFrameCheck = false;
        } else if (Input.touchCount == 2 && (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)) {
            IsFirstFrameCheck = false;
        }

        if ( PopupManager.instance.IsPopUpOpen == false && TrackEditorUIManager.instance.isDialogOpen == false ) {
			cursor = UICamera.ScreenToWorldPoint( touchPoint );

			if ( IsFirstFrameCheck ) {
				if ( TrackEditorManager.instance.startDragBlock == false ) {

					if ( isDragging ) {
						// The delta is negated and scaled by 100. Smoothing takes 0.1 s while
						// dragging and 0.2 s while coasting to rest.
						xSpeed = Mathf.SmoothDamp( xSpeed, ( cursor.x - oldCursor.x ) * -100, ref refXSpeed, 0.1f );
						ySpeed = Mathf.SmoothDamp( ySpeed, ( cursor.y - oldCursor.y ) * -100, ref refYSpeed, 0.1f );
					} else {
						xSpeed = Mathf.SmoothDamp( xSpeed, 0, ref refXSpeed, 0.2f );
						ySpeed = Mathf.SmoothDamp( ySpeed, 0, ref refYSpeed, 0.2f );
					}

					oldCursor = cursor;



					// Outside the bounds, speed is pulled toward the distance back inside with a
					// short 0.03 s smoothing. This overrides the drag or coast value.
					if ( GridCameraParent.localPosition.x < MinPosition.x ) {
						xSpeed = Mathf.SmoothDamp( xSpeed, MinPosition.x - GridCameraParent.localPosition.x, ref refXSpeed, 0.03f );
					} else if ( GridCameraParent.localPosition.x > MaxPosition.x ) {
						xSpeed = Mathf.SmoothDamp( xSpeed, MaxPosition.x - GridCameraParent.localPosition.x, ref refXSpeed, 0.03f );
					}

					if ( GridCameraParent.localPosition.y < MinPosition.y ) {
						ySpeed = Mathf.SmoothDamp( ySpeed, MinPosition.y - GridCameraParent.localPosition.y, ref refYSpeed, 0.03f );
					} else if ( GridCameraParent.localPosition.y > MaxPosition.y ) {
						ySpeed = Mathf.SmoothDamp( ySpeed, MaxPosition.y - GridCameraParent.localPosition.y, ref refYSpeed, 0.03f );
					}

					if ( GridCameraParent != null ) {
						GridCameraParent.Translate( Vector3.right * xSpeed * CalculatedSens * Time.deltaTime );
						GridCameraParent.Translate( Vector3.up * ySpeed * CalculatedSens * Time.deltaTime );
					}


					// When the sum of absolute speeds exceeds 15, the manager is flagged as
					// scrolling; nothing here clears that flag.
					if ( CalculateScrollingSpeed( ) > 15 ) {
						TrackEditorManager.instance.ScrollingGrid = true;
					}


				} else {
					// Speed is zeroed during a block drag, so no momentum remains when the drag
					// ends.
					xSpeed = 0;
					ySpeed = 0;
				}

            } else {
                if (oldCursor != cursor) {
                    oldCursor = cursor;
                    IsFirstFrameCheck = true;
                }
            }
        }

	}

	/// <summary>
	/// Unity calls this when a press lands on this object's collider. It clears momentum so a new
	/// drag starts from rest.
	/// </summary>
	private void OnMouseDown( ) {
        IsFirstFrameCheck = false;
        isDragging = true;
		xSpeed = 0;
		ySpeed = 0;
	}

	private void OnMouseUp( ) {
        IsFirstFrameCheck = false;
        isDragging = false;
	}

	float CalculateScrollingSpeed( ) {
		float returnSpeed = 0;

		if ( xSpeed < 0 ) {
			returnSpeed -= xSpeed;
		} else {
			returnSpeed += xSpeed;
		}

		if ( ySpeed < 0 ) {
			returnSpeed -= ySpeed;
		} else {
			returnSpeed += ySpeed;
		}

		return returnSpeed;
	}

	/// <summary>
	/// Grows the bounds from their current values, so calls accumulate. From the defaults, level 2
	/// with SizeChange 40 moves MaxPosition.x to 6080 and MinPosition.y to -5280.
	/// </summary>
	public void CalculateGridLimits(int paramLevel) {
        MaxPosition = new Vector2(MaxPosition.x + (SizeChange * paramLevel), MaxPosition.y);
        MinPosition = new Vector2(MinPosition.x, MinPosition.y - (SizeChange * paramLevel));
    }

}
