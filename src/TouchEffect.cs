/*
 * Gives a clicked object a pressed look by tinting its material grey and nudging it down,
 * restoring both on release or exit.
 */
using UnityEngine;

public class TouchEffect : MonoBehaviour {

	private Vector2 OriginalSize = new Vector2();
	private Vector3 OriginalPosition;
	private Color FadeColor;

	public bool SoundEffect = true;
	public bool ColorEffect = true;
	public bool PositionEffect = true;

	public bool GameControllerTweak = false;

	/// <summary>
	/// Static and shared, and reset to false by every instance's Start; while true, the position
	/// nudge is skipped.
	/// </summary>
	public static bool SetupControlsMode = false;



	void Start () 
	{
		OriginalPosition		= transform.localPosition;
		FadeColor				= new Color(0.7f, 0.7f, 0.7f, 1f);		 

		SetupControlsMode = false;
	}
	
	void OnMouseExit()
	{
		if(ColorEffect)
		{
			GetComponent<Renderer>().material.SetColor("_Color", Color.white);
		}
		if(!SetupControlsMode && PositionEffect)
		{
			transform.localPosition = OriginalPosition;
		}
	}
	void OnMouseDown()
	{
		if(ColorEffect)
		{
			GetComponent<Renderer>().material.SetColor("_Color", FadeColor);
		}
		if(!SetupControlsMode && PositionEffect)
		{
			// The pressed offset is 0.15 local units below the position saved in Start.
			transform.localPosition = new Vector3(OriginalPosition.x, OriginalPosition.y-0.15f, OriginalPosition.z);
		}
	}
	void OnMouseUp()
	{
		if(ColorEffect)
		{
			GetComponent<Renderer>().material.SetColor("_Color", Color.white);
		}
		if(!SetupControlsMode && PositionEffect)
		{
			transform.localPosition = OriginalPosition;
		}
	}
}
