using UnityEngine;
using static RaceCentral.Enums;
using CarPerformance = RaceCentral.Enums.CarPerformance;

/// <summary>
/// The values of one car model, set on its prefab: identity and price, skins, and the handling and
/// upgrade values CarSelectHandler hands to CarControl (same names and defaults as there).
/// </summary>
public class Car : MonoBehaviour
{
    public string CarCode;
    public string CarName;
    public string Description;
    public string ProductionYear;
    public CarManufacturers Manufacturer;
    public CarClass CarClass;
    public CarPerformance Performance;
    public bool BossCar;
    /// <summary>
    /// Base price in coins, before Config.CarPriceMultiplier.
    /// </summary>
    public int CarPrice;

    public GameObject CarBody;
    public Sprite PreviewImage;
    public Sprite[] SkinSprites;
    /// <summary>
    /// Per skin: x is the price in coins, y in tickets.
    /// </summary>
    public Vector2[] SkinPrices;
    public Vector3 EffectPosition;
    public Vector3 EffectScale;
    public FMODAsset EngineSound;

    public float DEF_DRIFT_SPEED = 10.0f;
    public float carTurnSpeedMax = 4.5f;
    public float DEF_GRIP = 0.4f;
    public float acceleration_speed = 0.005f;
    public float carGripMin = 0.05f;
    public float CarTurnSpeedChange = 0.02f;
    public float DEF_NORMAL_TURN_SPEED = 4.0f;
    public float DriftSideFriction;
    public float DriftSmokeTime = 50;
    public float driftTurnSpeed = 5.5f;
    public float sandSlowAcceleration = 10.0f;
    public float sandSlowDriftSpeed = 2.0f;
    public float sandGrip = 5f;
    public float sandSlowTurnSpeed = 1.0f;
    public float trimGrip;
    public float trimTurnSpeed;
    public float GravelDriftSpeed;
    public float GravelTurnSpeed;
    public float GravelGrip;
    public float GravelAcceleration;
    public float GrassDriftSpeed = 2.0f;
    public float GrassAcceleration = 10.0f;
    public float GrassGrip = 5.0f;
    public float GrassTurnSpeed = 1.0f;
    public float MaxSpeedMeterValue = 20.0f;
    public float MinRPM;
    public float SkidMarkSideSpeed = 15;
    public float CarBodyRotateSpeed = 1.2f;
    public float CarBodyRotateMax = .7f;
    public float CarBodyMovingMax = .7f;
    public float offroadShake = 1.0f;
    public float offroadShakeTrim = 1.0f;
    public float offroadShakeLimit = 5;

    public int TopSpeedUpgradeStartPrice;
    public int GripUpgradeStartPrice;
    public int TurnUpgradeStartPrice;
    public float TopSpeedUpgradeTimer;
    public float GripUpgradeTimer;
    public float TurnUpgradeTimer;
}
