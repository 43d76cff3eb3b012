/*
 * Holds one car's tuning values as public fields, each with a setter that only stores its
 * argument: grip, acceleration, turning and drift, per-surface sets for sand, grass and gravel,
 * body tilt, off-road shake, skid marks and side friction. It also holds the car's body, hat, skin
 * materials, engine sound, upgrade prices and timers, and a performance value. Nothing in this
 * class reads these values back. A single scene-wide copy is reached through the lazily found
 * instance property.
 */
using UnityEngine;
using RaceCentral;

public class CarControl : MonoBehaviour {
	#region Singleton

	private static CarControl _instance;

	/// <summary>
	/// Finds the scene's CarControl on first access and caches it. Unity's overloaded == treats a
	/// destroyed object as null, so after the cached one is destroyed the next access searches
	/// again. If none exists, it returns null and repeats the search on every access.
	/// </summary>
	public static CarControl instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<CarControl>();
			}

			return _instance;
		}
	}

	#endregion Singleton

	/// <summary>
	/// These initializers are only Inspector defaults; a value serialized on the component replaces
	/// them.
	/// </summary>
	public float carGripMin = 0.05f;
	public float acceleration_speed = 0.005f;
	public float driftTurnAcceleration = 1.005f;
	public float DriftSmokeTime = 50;
	public float driftTurnSpeed = 5.5f;
	public float carTurnSpeedMax = 4.5f;
	public float CarTurnSpeedChange = 0.02f;
	public float MaxSpeedMeterValue = 20.0f;
	/// <summary>
	/// The two trim fields have no initializer, so they are 0 until set. setTrimGrip writes
	/// trimSlowNormalSpeed, not a field named for grip.
	/// </summary>
	public float trimTurnSpeed;
	public float trimSlowNormalSpeed;

	public float DEF_DRIFT_SPEED = 10.0f;
	public float DEF_GRIP = 0.4f;
	public float DEF_NORMAL_TURN_SPEED = 4.0f;
	public float Sidefriction = 1;
	public float sandSlowAcceleration = 10.0f;
	public float sandSlowTurnSpeed = 1.0f;
	public float sandSlowDriftSpeed = 2.0f;
	public float sandGrip = 5f;

	public float GrassAcceleration = 10.0f;
	public float GrassTurnSpeed = 1.0f;
	public float GrassDriftSpeed = 2.0f;
	public float GrassGrip = 5.0f;

	/// <summary>
	/// Unlike the sand and grass sets, the gravel set starts at 0, and formatCar leaves it
	/// unchanged.
	/// </summary>
	public float GravelAcceleration;
	public float GravelTurnSpeed;
	public float GravelDriftSpeed;
	public float GravelGrip;

	public float SkidMarkSideSpeed = 15;

	public float CarBodyRotateSpeed = 1.2f;
	public float CarBodyRotateMax = .7f;
	public float CarBodyMovingMax = .7f;

	public float offroadShake = 1.0f;
	public float offroadShakeTrim = 1.0f;
	public float offroadShakeLimit = 5;

	public GameObject carBody;
	public GameObject Hat;
	public Material[] carSkin;

	/// <summary>
	/// Writes carGripMin; the setter and field names differ, so trace by field.
	/// </summary>
	public void setCarSpeedNormalMin(float value) {
		carGripMin = value;
	}

	public void setAcceleration_speed(float value) {
		acceleration_speed = value;
	}

	public void setDriftTurnAcceleration(float value) {
	}

	public void setDriftSmokeTime(float value) {
		DriftSmokeTime = value;
	}

	public void setDEF_DRIFT_SPEED(float value) {
		DEF_DRIFT_SPEED = value;
	}

	public void setDEF_GRIP(float value) {
		DEF_GRIP = value;
	}

	public void setDEF_NORMAL_TURN_SPEED(float value) {
		DEF_NORMAL_TURN_SPEED = value;
	}

	public void setDriftTurnSpeed(float value) {
		driftTurnSpeed = value;
	}

	public void setCarTurnSpeedMax(float value) {
		carTurnSpeedMax = value;
	}

	public void setCarTurnSpeedChange(float value) {
		CarTurnSpeedChange = value;
	}

	public void setsandSlowAcceleration(float value) {
		sandSlowAcceleration = value;
	}

	public void setsandSlowDriftSpeed(float value) {
		sandSlowDriftSpeed = value;
	}

	public void setsandGrip(float value) {
		sandGrip = value;
	}

	public void setsandSlowTurnSpeed(float value) {
		sandSlowTurnSpeed = value;
	}

	public void setMaxSpeedMeterValue(float value) {
		MaxSpeedMeterValue = value;
	}

	public void setTrimTurnSpeed(float value) {
		trimTurnSpeed = value;
	}

	public void setTrimGrip(float value) {
		trimSlowNormalSpeed = value;
	}

	public void setGravelAcceleration(float value) {
		GravelAcceleration = value;
	}

	public void setGravelDriftSpeed(float value) {
		GravelDriftSpeed = value;
	}

	public void setGravelGrip(float value) {
		GravelGrip = value;
	}

	public void setGravelTurnSpeed(float value) {
		GravelTurnSpeed = value;
	}

	public void setGrasslAcceleration(float value) {
		GrassAcceleration = value;
	}

	public void setGrassTurnSpeed(float value) {
		GrassTurnSpeed = value;
	}

	public void setGrassDriftSpeed(float value) {
		GrassDriftSpeed = value;
	}

	public void setGrassGrip(float value) {
		GrassGrip = value;
	}

	public void setCarBody(GameObject value) {
		carBody = value;
	}

	public void setHat(GameObject value) {
		Hat = value;
	}

	public void setCarSkin(Material[] value) {
		carSkin = value;
	}

	/// <summary>
	/// Writes MinRPM, which is declared further down beside EngineSound.
	/// </summary>
	public void SetMinRPM(float paramValue) {
		MinRPM = paramValue;
	}

	public void SetCarBodyRotateSpeed(float paramValue) {
		CarBodyRotateSpeed = paramValue;
	}

	public void SetCarBodyRotateMax(float paramValue) {
		CarBodyRotateMax = paramValue;
	}

	public void SetCarBodyMovingMax(float paramValue) {
		CarBodyMovingMax = paramValue;
	}

	public void SetOffroadShake(float paramValue) {
		offroadShake = paramValue;
	}

	public void SetOffroadShakeTrim(float paramValue) {
		offroadShakeTrim = paramValue;
	}

	public void SetOffroadShakeLimit(float paramValue) {
		offroadShakeLimit = paramValue;
	}

	/// <summary>
	/// Zeroes the general handling values and the sand and grass sets. It leaves the gravel and
	/// trim values, side friction, drift turn acceleration, skid mark speed, body tilt, shake,
	/// upgrade, engine and visual fields as they were.
	/// </summary>
	public void formatCar() {
		carGripMin = 0;
		acceleration_speed = 0;
		DriftSmokeTime = 0;
		driftTurnSpeed = 0;
		carTurnSpeedMax = 0;
		CarTurnSpeedChange = 0;
		MaxSpeedMeterValue = 0;
		DEF_DRIFT_SPEED = 0;
		DEF_GRIP = 0;
		DEF_NORMAL_TURN_SPEED = 0;
		sandSlowAcceleration = 0;
		sandSlowTurnSpeed = 0;
		sandSlowDriftSpeed = 0;
		sandGrip = 0;
		GrassAcceleration = 0;
		GrassDriftSpeed = 0;
		GrassGrip = 0;
		GrassTurnSpeed = 0;
	}

	public FMODAsset EngineSound;
	public float MinRPM;

	public void SetEngineSound(FMODAsset engineSound) {
		EngineSound = engineSound;
	}

	/// <summary>
	/// Prices are ints and timers are floats. Each has its own setter below, and nothing in this
	/// class combines them.
	/// </summary>
	public int TopSpeedUpgradeStartPrice;
	public float TopSpeedUpgradeTimer;

	public int GripUpgradeStartPrice;
	public float GripUpgradeTimer;
	public int TurnUpgradeStartPrice;
	public float TurnUpgradeTimer;
	/// <summary>
	/// Enum value from RaceCentral.Enums, only stored here through SetCarPerformance.
	/// </summary>
	public RaceCentral.Enums.CarPerformance CarPerformance;

	public void SetTopSpeedUpgradeStartPrice(int paramValue) {
		TopSpeedUpgradeStartPrice = paramValue;
	}

	public void SetTopSpeedUpgradeTimer(float paramValue) {
		TopSpeedUpgradeTimer = paramValue;
	}

	public void SetGripUpgradeStartPrice(int paramValue) {
		GripUpgradeStartPrice = paramValue;
	}

	public void SetGripUpgradeTimer(float paramValue) {
		GripUpgradeTimer = paramValue;
	}

	public void SetTurnUpgradeStartPrice(int paramValue) {
		TurnUpgradeStartPrice = paramValue;
	}

	public void SetTurnUpgradeTimer(float paramValue) {
		TurnUpgradeTimer = paramValue;
	}

	public void SetSkidMarkSideSpeed(float paramValue) {
		SkidMarkSideSpeed = paramValue;
	}

	public void SetSidefriction(float paramValue) {
		Sidefriction = paramValue;
	}

	public void SetCarPerformance(RaceCentral.Enums.CarPerformance paramValue) {
		CarPerformance = paramValue;
	}

	/// <summary>
	/// EffectPosition and EffectScale have no setter and no initializer, so they stay Vector3.zero
	/// unless assigned directly or in the Inspector.
	/// </summary>
	public Vector3 EffectPosition;
	public Vector3 EffectScale;
}
