/*
 * Reads touch and Escape input during a race. Each physics step, touches are hit-tested against 2D
 * colliders named TurnLeft and TurnRight. Every PlayerControl found at Start is then told to turn
 * left, turn right or not turn, and the on-screen button sprites switch between normal and pressed
 * when their state changes. Escape toggles pause; during the forced game-start tutorial stage it
 * pauses and asks whether to quit.
 */
using UnityEngine;

public class CheckIngameInput : MonoBehaviour 
{
	public Camera GUICamera;
	private PlayerControl[] PCs;

	public Sprite NormalSprite;
	public Sprite PressedSprite;

	public SpriteRenderer LeftButton;
	public SpriteRenderer RightButton;

	private ButtonState[] previousState;
	private ButtonState[] state;

	private struct ButtonState
	{
		public bool leftPressed;
		public bool rightPressed;
	}

	private void Start()
	{
		PCs = FindObjectsOfType<PlayerControl>();
		// Collected once in Start; both state arrays share its length.
		previousState = new ButtonState[PCs.Length];
		state = new ButtonState[PCs.Length];
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (GameManager.CurrentWindow == RaceCentral.Enums.Window.InGame)
			{
				if (TutorialManager.instance != null)
				{
					// In the forced start stage, Escape offers to quit the app instead of opening
					// the pause window; cancelling unpauses.
					if (TutorialManager.CurrentForcedStage == TutorialManager.ForcedTutorialStages.GameStart)
					{
						if (!GameManager.IsPaused)
						{
                            InGameUIManager.instance.ToggleGamePause(true);
                            RaceCentral.UI.PopupManager.ShowConfirmation("", "Are you sure want quit?", RaceCentral.UI.PopupType.Question, Application.Quit, delegate() {
                                InGameUIManager.instance.ToggleGamePause(false);
                            });
						}
						else
						{
							// A second Escape while paused closes the quit popup and resumes.
							RaceCentral.UI.PopupManager.instance.CloseAllPopups();
                            InGameUIManager.instance.ToggleGamePause(false);
						}
					}
					else
					{
						InGameUIManager.instance.TogglePauseWindow(true);
					}
				}
				else
				{
					InGameUIManager.instance.TogglePauseWindow(true);
				}
			}
			else if (GameManager.CurrentWindow == RaceCentral.Enums.Window.PausePanel)
			{
				InGameUIManager.instance.TogglePauseWindow(false);
			}
		}
	}

	private void FixedUpdate () 
	{
		for(int j = 0; j < PCs.Length; j++)
		{
			// Cleared each step so a lifted touch stops turning.
			state[j].leftPressed = false;
			state[j].rightPressed = false;
		}

		Touch[] touches = Input.touches;
		for(int i = 0; i < Input.touchCount; i++)
		{
			// The hit test does not depend on j, so every player receives the same touch result.
			for(int j = 0; j < PCs.Length; j++)
			{
		
				Vector2 origin =	GUICamera.ScreenToWorldPoint(touches[i].position);
				
				// A zero direction makes the raycast a point test at the touch position.
				RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.zero);
		
		        if (hit.collider != null)
		        {

		        	if(hit.collider.name.Equals("TurnLeft"))
		            {
		            	state[j].leftPressed = true;
		            }
		            else if(hit.collider.name.Equals("TurnRight"))
		            {
		            	state[j].rightPressed = true;
		            }
				}
			} 
		}
		for(int i = 0; i < PCs.Length; i++)
		{
			// Exactly one side pressed turns that way; none or both pressed gives DoNotTurn.
			if(state[i].leftPressed && !state[i].rightPressed)
			{
				PCs[i].turnCarLeft ();
			}
			if(!state[i].leftPressed && state[i].rightPressed)
			{
				PCs[i].turnCarRight ();
			}
			else if((!state[i].leftPressed && !state[i].rightPressed) || (state[i].leftPressed && state[i].rightPressed))
			{
				PCs[i].DoNotTurn();
			}	
			SetGraphics (state[i]);
		}
	}

	/// <summary>
	/// A sprite is swapped only when its side differs from the previous state, not reassigned every
	/// step.
	/// </summary>
	private void SetGraphics(ButtonState paramState)
	{
		for(int i = 0; i < PCs.Length; i++)
		{
			if(paramState.leftPressed != previousState[i].leftPressed)
			{
				if(!paramState.leftPressed)
					LeftButton.sprite = NormalSprite;
				else
					LeftButton.sprite = PressedSprite;
			}
			if(paramState.rightPressed != previousState[i].rightPressed)
			{
				if(!paramState.rightPressed)
					RightButton.sprite = NormalSprite;
				else
					RightButton.sprite = PressedSprite;
			}
			
			previousState[i] = state[i];
		}
	}

	
}
