/*
 * Steers the car around an inner corner while its front wheel triggers stay in this ditch
 * collider. It remembers which front wheel touched first and passes that to
 * PlayerControl.turnCarInDitch with the corner point and multipliers. The record clears when a
 * front trigger exits, or when the car steers against the side recorded first.
 */
using UnityEngine;
using static RaceCentral.Enums;

public class InnerCornerDitch : MonoBehaviour {

	public GameObject innerCornerPointGO;
	/// <summary>
	/// World position of innerCornerPointGO, read once in Start; without that object it stays at
	/// zero.
	/// </summary>
	private Vector2 innerCornerPoint;
	private PlayerControl PC;

	public float turningMultiplier = 1.0f;
	public float speedBoostMultiplier = 8.0f;

	private TurningAction firstWheelOnDitch = TurningAction.No;

	void Start ()
	{
		PC = PlayerControl.instance;

		if(innerCornerPointGO)
		{
			innerCornerPoint = innerCornerPointGO.transform.position;
		}
	}
	

	public void Update ()
	{
		// Steering against the recorded side clears the record, so the next contact starts fresh.
		switch (firstWheelOnDitch)
		{
		    case TurningAction.Right:
		        if(PC.CarTurning.TurningAction == TurningAction.Left)
		        {
		            firstWheelOnDitch = RaceCentral.Enums.TurningAction.No;
		        }
		        break;

		    case TurningAction.Left:

		        if(PC.CarTurning.TurningAction == TurningAction.Right)
		        {
		            firstWheelOnDitch = RaceCentral.Enums.TurningAction.No;
		        }
		        break;

		    case TurningAction.No:
		        break;

		    default:
		        break;
		}
	}

	public void OnTriggerStay2D(Collider2D coll) 
	{
		// The flag is true when the same wheel is already on record and false when the other one
		// is; nothing is called on first contact. The record then becomes this wheel.
		if (coll.transform.name.Equals ("frontRightTrigger")) {
			if(firstWheelOnDitch == TurningAction.Right)
			{
				PC.turnCarInDitch (TurningAction.Right, innerCornerPoint, true, turningMultiplier, speedBoostMultiplier);
			}
			else if (firstWheelOnDitch == TurningAction.Left)
			{
				PC.turnCarInDitch (TurningAction.Right, innerCornerPoint, false, turningMultiplier, speedBoostMultiplier);	
			}
			firstWheelOnDitch = TurningAction.Right;
		} else if (coll.transform.name.Equals ("frontLeftTrigger")) {
			if(firstWheelOnDitch == TurningAction.Left)
			{
				PC.turnCarInDitch (TurningAction.Left, innerCornerPoint, true, turningMultiplier, speedBoostMultiplier);
			}
			else if (firstWheelOnDitch == TurningAction.Right)
			{
				PC.turnCarInDitch (TurningAction.Left, innerCornerPoint, false, turningMultiplier, speedBoostMultiplier);	
			}
			firstWheelOnDitch = TurningAction.Left;
		}
	}

	public void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.transform.name.Equals ("frontRightTrigger") || collision.transform.name.Equals ("frontLeftTrigger"))
		{
			firstWheelOnDitch = TurningAction.No;
		}
	}

}
