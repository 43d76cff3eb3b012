/*
 * Copies surface-specific tuning values from the CarControl component on the object named
 * "GameManager" into the PlayerControl on this object, then applies turning and grip changes on
 * each turn or no-turn request. SetUp must run first, because only getOrginalCarValues looks
 * carCtrl up again when it is null. The set*CarValues methods rewrite PlayerControl's default
 * fields, and TurnCar and NoTurn use those fields as their targets and limits. While turning, grip
 * drains toward carGripMin, ForceSpeed decays toward DEF_DRIFT_SPEED and turn speed climbs toward
 * carTurnSpeedMax. NoTurn restores the grip and resets the turn speed.
 */
using UnityEngine;

public class CarValuesHandler : MonoBehaviour
{
	CarControl carCtrl;
	PlayerControl PC;
	
	// Only used as temprorary float holder
	[HideInInspector]
	public float TurningSpeed;
	
	public void SetUp()
	{
		// If no object named "GameManager" exists, Find returns null and the GetComponent call
		// throws.
		carCtrl = GameObject.Find("GameManager").GetComponent<CarControl>();
		PC = GetComponent<PlayerControl>();
	}
	
	/// <summary>
	/// Restores PlayerControl's base values, including trimTurnSpeed and trimSlowGrip, which
	/// setTrimCarValues reads back from PlayerControl later.
	/// </summary>
	public void getOrginalCarValues()
	{
		if(carCtrl == null)
		{
			
			carCtrl = GameObject.Find("GameManager").GetComponent<CarControl>();
		}
		
		PC.carDriftSpeed = carCtrl.DEF_DRIFT_SPEED;
		PC.carGripMin = carCtrl.carGripMin;
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.driftTurnAcceleration = carCtrl.driftTurnAcceleration;
		PC.DriftSmokeTime = carCtrl.DriftSmokeTime;
		PC.DEF_DRIFT_SPEED = carCtrl.DEF_DRIFT_SPEED;
		PC.DEF_GRIP = carCtrl.DEF_GRIP;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.driftTurnSpeed = carCtrl.driftTurnSpeed;
		PC.carTurnSpeedMax = carCtrl.carTurnSpeedMax;
		PC.CarTurnSpeedChange = carCtrl.CarTurnSpeedChange;
		PC.MaxSpeedMeterValue = carCtrl.MaxSpeedMeterValue;
		PC.trimTurnSpeed = carCtrl.trimTurnSpeed;
		PC.trimSlowGrip = carCtrl.trimSlowNormalSpeed;
		
	}
	
	public void setSandCarValues()
	{
		PC.acceleration_speed = carCtrl.sandSlowAcceleration;
		PC.carTurnSpeed = carCtrl.sandSlowTurnSpeed;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.sandSlowTurnSpeed;
		PC.DEF_DRIFT_SPEED = carCtrl.sandSlowDriftSpeed;
		PC.DEF_GRIP = carCtrl.sandGrip;

		// Setting ForceSpeed to the new drift speed puts the decay in TurnCar and NoTurn at its
		// floor right away.
		PC.ForceSpeed = PC.DEF_DRIFT_SPEED;
	}
	
	/// <summary>
	/// Assigns exactly the same values as setSandCarValues.
	/// </summary>
	public void setGraveOffRoadCarValues()
	{
		PC.acceleration_speed = carCtrl.sandSlowAcceleration;
		PC.carTurnSpeed = carCtrl.sandSlowTurnSpeed;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.sandSlowTurnSpeed;
		PC.DEF_DRIFT_SPEED = carCtrl.sandSlowDriftSpeed;
		PC.DEF_GRIP = carCtrl.sandGrip;

		PC.ForceSpeed = PC.DEF_DRIFT_SPEED;
	}
	
	public void setGrassCarValues()
	{
		// The default values written first are then overwritten by the Grass values below, except
		// DEF_NORMAL_TURN_SPEED's turn partner carTurnSpeed, which also ends at GrassTurnSpeed.
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.DEF_DRIFT_SPEED = carCtrl.DEF_DRIFT_SPEED;
		PC.DEF_GRIP = carCtrl.DEF_GRIP;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED;

		// Changed by the car - set in the inspector
		
		PC.carDriftSpeed = carCtrl.GrassDriftSpeed;
		PC.acceleration_speed = carCtrl.GrassAcceleration;
		PC.carGripMin = carCtrl.GrassGrip;
		PC.carTurnSpeed = carCtrl.GrassTurnSpeed;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.GrassTurnSpeed;
		PC.DEF_DRIFT_SPEED = carCtrl.GrassDriftSpeed;
		PC.DEF_GRIP = carCtrl.GrassGrip;
	
		PC.ForceSpeed = PC.DEF_DRIFT_SPEED;
	}
	
	/// <summary>
	/// Reads the trim values from PlayerControl rather than from carCtrl, so getOrginalCarValues
	/// must have run first. Unlike the sand and grass setters, it leaves ForceSpeed unchanged.
	/// </summary>
	public void setTrimCarValues()
	{
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.DEF_DRIFT_SPEED = carCtrl.DEF_DRIFT_SPEED;
		PC.DEF_GRIP = carCtrl.DEF_GRIP;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED;
		
		PC.carDriftSpeed = carCtrl.DEF_DRIFT_SPEED;
		PC.DEF_NORMAL_TURN_SPEED = PC.trimTurnSpeed;
		PC.carTurnSpeed = PC.trimTurnSpeed;
		PC.DEF_GRIP = PC.trimSlowGrip;
	}
	
	public void setGravelCarValues()
	{
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.carDriftSpeed = carCtrl.DEF_DRIFT_SPEED;
		
		PC.carTurnSpeedMax = carCtrl.GravelTurnSpeed;
		PC.DEF_DRIFT_SPEED = carCtrl.GravelDriftSpeed;
		PC.carDriftSpeed = carCtrl.GravelDriftSpeed;
		PC.driftTurnSpeed = carCtrl.GravelTurnSpeed;
		PC.DEF_GRIP = carCtrl.GravelGrip;
		// Gives a turning margin of one below the default grip. For example, a GravelGrip of 5
		// lets TurnCar drain the grip down to 4.
		PC.carGripMin = carCtrl.GravelGrip - 1;
	
	}

	public void setWinterCarValues()
	{
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		// carTurnSpeed starts at the full default, but NoTurn later drops it to this halved value
		// whenever the car is not drifting.
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED / 2;
		// Halving the smoke time means TurnCar calls startDrift after half as many consecutive
		// turning calls.
		PC.DriftSmokeTime = carCtrl.DriftSmokeTime/2;
		PC.carDriftSpeed = carCtrl.DEF_DRIFT_SPEED;
		
		PC.carTurnSpeedMax = carCtrl.GravelTurnSpeed;
		PC.DEF_DRIFT_SPEED = carCtrl.GravelDriftSpeed;
		PC.carDriftSpeed = carCtrl.GravelDriftSpeed;
		PC.driftTurnSpeed = carCtrl.GravelTurnSpeed;
		PC.DEF_GRIP = carCtrl.GravelGrip;
		PC.carGripMin = carCtrl.GravelGrip - 1;
	}

	public void setWinterOffroadCarValues()
	{
		PC.acceleration_speed = carCtrl.acceleration_speed;
		PC.carTurnSpeed = carCtrl.DEF_NORMAL_TURN_SPEED;
		PC.DEF_NORMAL_TURN_SPEED = carCtrl.DEF_NORMAL_TURN_SPEED / 2;
		PC.DriftSmokeTime = carCtrl.DriftSmokeTime/2;
		PC.carDriftSpeed = carCtrl.DEF_DRIFT_SPEED;

		PC.carTurnSpeedMax = carCtrl.GravelTurnSpeed;
		// Same as the winter values, but the drift speed and grip come from the Grass settings.
		PC.DEF_DRIFT_SPEED = carCtrl.GrassDriftSpeed;
		PC.carDriftSpeed = carCtrl.GrassDriftSpeed;
		PC.driftTurnSpeed = carCtrl.GravelTurnSpeed;
		PC.DEF_GRIP = carCtrl.GrassGrip;
		PC.carGripMin = carCtrl.GrassGrip - 1;
		
	}
	
	
	
	
	
	
	
	public void TurnCar(RaceCentral.Enums.TurningAction paramTurn) 
	{
		// Right gives a negative angular velocity and Left a positive one. Any other action keeps
		// the previous TurningSpeed. For example, with a carTurnSpeed of 0.5 and a deltaTime of
		// 1/60, the result is 0.5*(1/60)*67*60 = 33.5.
		if (paramTurn == RaceCentral.Enums.TurningAction.Right) 
		{
			// Scaled by the frame time, so the speed is hardware independent and formatted after a 67 FPS
			TurningSpeed = -(PC.carTurnSpeed * Time.deltaTime * 67) * 60;
		}
		else if (paramTurn == RaceCentral.Enums.TurningAction.Left) 
		{
			// Scaled by the frame time, so the speed is hardware independent and formatted after a 67 FPS
			TurningSpeed = (PC.carTurnSpeed * Time.deltaTime * 67) * 60;
		}
		
		
		
		PC.carRigidbody.angularVelocity = TurningSpeed;
		
		if (PC.CarSurface.Surface != RaceCentral.Enums.Surface.Sand && PC.CarSurface.Surface != RaceCentral.Enums.Surface.Trim && PC.CarSurface.Surface != RaceCentral.Enums.Surface.Grass)
		{
			
			// Each call above the minimum lowers the grip by acceleration_speed, and a value below
			// the minimum is snapped up to it. At exactly the minimum it is raised by one step, so
			// the next call lowers it again.
			if (PC.carCurrentGrip > PC.carGripMin)
			{
				PC.carCurrentGrip -= PC.acceleration_speed;
			}
			else if(PC.carCurrentGrip < PC.carGripMin)
			{
				PC.carCurrentGrip = PC.carGripMin;
			}
			else
			{
				PC.carCurrentGrip += PC.acceleration_speed;
			}
			
			// ForceSpeed falls by DEF_DRIFT_SPEED*acceleration_speed per call. For example, with
			// values of 10 and 0.1 it goes 15, 14, 13 and so on, and is clamped to 10 once it
			// reaches or passes it.
			if(PC.ForceSpeed <= PC.DEF_DRIFT_SPEED)
			{
				PC.ForceSpeed = PC.DEF_DRIFT_SPEED;
			}
			else
			{
				PC.ForceSpeed -= PC.DEF_DRIFT_SPEED * PC.acceleration_speed;
			}
			

			if(PC.CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Drift)
			{

				// Outside a drift, the turn speed grows by CarTurnSpeedChange per call, capped at
				// carTurnSpeedMax.
				if(PC.carTurnSpeed + PC.CarTurnSpeedChange >= PC.carTurnSpeedMax)
				{
					PC.carTurnSpeed = PC.carTurnSpeedMax;
				}
				else
				{
					PC.carTurnSpeed += PC.CarTurnSpeedChange;
				}
				
			}
			
			

			
			// turnTime counts consecutive TurnCar calls, and NoTurn resets it to 0. Once it
			// reaches DriftSmokeTime, a drift starts unless one is already running.
			PC.turnTime ++;
			if(PC.turnTime >= PC.DriftSmokeTime)
			{
				if(PC.CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Drift)
				{
					if(PC.CarSurface.Surface != RaceCentral.Enums.Surface.Grass)
					{
						PC.startDrift();
					}
				}
				
			}
			
		}
		// On Sand and Grass the grip is only capped at DEF_GRIP and never drained.
		if(PC.CarSurface.Surface == RaceCentral.Enums.Surface.Sand || PC.CarSurface.Surface == RaceCentral.Enums.Surface.Grass)
		{
			if(PC.carCurrentGrip > PC.DEF_GRIP)
			{
				PC.carCurrentGrip = PC.DEF_GRIP;
			}
		}
		
	}
	
	
	
	public void NoTurn() 
	{
		TurningSpeed = 0;
		PC.turnTime = 0;
		
		// On Snow and SnowOffroad the angular velocity is left as it is, so the car keeps rotating
		// after the input is released.
		if (PC.CarSurface.Surface != RaceCentral.Enums.Surface.Snow && PC.CarSurface.Surface != RaceCentral.Enums.Surface.SnowOffroad)
		{
			PC.carRigidbody.angularVelocity = 0;
		}
		
		if(PC.CarSurface.Surface == RaceCentral.Enums.Surface.Sand || PC.CarSurface.Surface == RaceCentral.Enums.Surface.Grass)
		{
			if(PC.carCurrentGrip > PC.DEF_GRIP)
			{
				PC.carCurrentGrip = PC.DEF_GRIP;
			}
		}
		else
		{
			// Grip recovers by acceleration_speed per call until it reaches DEF_GRIP, where it is
			// snapped. A grip below carGripMin is first lifted to that minimum.
			if (PC.carCurrentGrip >= PC.DEF_GRIP)
			{
				PC.carCurrentGrip = PC.DEF_GRIP;
			}
			else if(PC.carCurrentGrip < PC.carGripMin)
			{
				PC.carCurrentGrip = PC.carGripMin;
			}
			else if(PC.carCurrentGrip <= PC.DEF_GRIP)
			{
				PC.carCurrentGrip += PC.acceleration_speed;
			}
			
			
			if(PC.ForceSpeed <= PC.DEF_DRIFT_SPEED)
			{
				PC.ForceSpeed = PC.DEF_DRIFT_SPEED;
			}
			else
			{
				PC.ForceSpeed -= PC.DEF_DRIFT_SPEED * PC.acceleration_speed;
			}
			
			
			if(PC.CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Drift)
			{
				// Undoes the turn-speed growth from TurnCar in one step, but only outside a drift.
				PC.carTurnSpeed = PC.DEF_NORMAL_TURN_SPEED;
			}
		}
		
	}
	

	
	
	
}
