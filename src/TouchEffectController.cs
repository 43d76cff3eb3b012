/*
 * Shows a pressed look driven by the Pressed property rather than mouse events: a grey tint plus a
 * 0.15 unit downward shift, both undone when unpressed.
 */
using UnityEngine;

public class TouchEffectController : MonoBehaviour 
{

	private Vector2 OriginalSize = new Vector2();
	private Vector3 OriginalPosition;
	private Color FadeColor;

	public static bool SetupControlsMode = false;

	private bool _Pressed;
	public bool Pressed
	{
		get
		{
			return _Pressed;
		}
		set
		{
			_Pressed = value;

			// Uses the position and colour saved in Start as the resting state.
			if(_Pressed)
			{
				GetComponent<Renderer>().material.SetColor("_Color", FadeColor);
				transform.localPosition = new Vector3(OriginalPosition.x, OriginalPosition.y-0.15f, OriginalPosition.z);
			}
			else
			{
				GetComponent<Renderer>().material.SetColor("_Color", Color.white);
				transform.localPosition = OriginalPosition;
			}		
		}
	}
	
	void Start () 
	{
		OriginalPosition		= transform.localPosition;
		FadeColor				= new Color(0.7f, 0.7f, 0.7f, 1f);

		
	}
}
