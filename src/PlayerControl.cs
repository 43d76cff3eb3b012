/*
 * Drives the player's car in a 2D race and feeds engine, speed, drift and position values to the
 * HUD and effects. FixedUpdate pushes the 2D rigidbody along the look direction and damps sideways
 * slip. Update lays skid marks, builds and banks the drift score, expires the oil and speed-arrow
 * cooldowns, and refreshes RPM, speed and the speedometer. LateUpdate moves the velocity point and
 * the camera. Callers outside this class report surface changes, steering, jumps and boosters
 * through public methods; these rewrite the shared _carSurface and _carTurning state that the
 * frame loops read. setUp, run from Start, must finish first, because FixedUpdate does nothing
 * until isSetUpReady is true.
 */
using UnityEngine;
using RaceCentral.Azure.Models;
using System;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using static RaceCentral.Enums;
using RaceCentral;

public class PlayerControl : MonoBehaviour
{

    /// <summary>
    /// Raised from HitSpeedArrow once the speed-arrow boost has been applied.
    /// </summary>
    public delegate void BoostAction();
    public event BoostAction OnBoost;

    /// <summary>
    /// Raised from stopJump, with the jump duration in seconds as its value.
    /// </summary>
    public delegate void LandingAction(float value);
    public event LandingAction OnCarLanded;

    /// <summary>
    /// Raised from HitOil only when the oil cooldown is not running.
    /// </summary>
    public delegate void OilEnter();
    public event OilEnter OnOilEntered;

    public delegate void GrassEnter();
    public event GrassEnter OnGrassEnter;

    /// <summary>
    /// Raised by both setSandCarValues and setGraveOffroadCarValues.
    /// </summary>
    public delegate void SandEnter();
    public event SandEnter OnSandEnter;

    /// <summary>
    /// Holds the current Surface, the SurfaceAction (Normal, Drift, Air) and the SurfaceBooster. It
    /// is written only through this field and read by everything else through CarSurface.
    /// </summary>
    private CarState _carSurface;
    private CarTurning _carTurning;

    public CarState CarSurface { get { return _carSurface; } }
    public CarTurning CarTurning { get { return _carTurning; } }

    [HideInInspector]
    public Animator ScreenEffectsAnimator;

    /// <summary>
    /// The first access searches the scene and caches the result. If no PlayerControl exists yet,
    /// the getter returns null and searches again on the next access.
    /// </summary>
    static PlayerControl _instance = null;
    public static PlayerControl instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayerControl>();
            }
            return _instance;
        }
    }

    //CAR
    public Transform carTransform;
    /// <summary>
    /// All four are looked up by object name in setUp. The triggers decide the turn direction in
    /// turnCarInDitch.
    /// </summary>
    Transform frontLeftTrigger, frontRightTrigger, carBodyTrans, CarTrans;
    [HideInInspector]
    public Transform carBodyChassisTrans;
    public Rigidbody2D carRigidbody;
    public KeyCode TurnLeft;
    public KeyCode TurnRight;
    WheelTurning WheelTurningScript;

    /// <summary>
    /// Tuning values. CarValuesHandler is given this component and appears to rewrite several of
    /// them per surface. carCurrentDriftSpeed is the forward speed set each frame by
    /// CheckCurrentDriftSpeed, and ForceSpeed is the forward push used by MoveCar.
    /// </summary>
    public float carDriftSpeed, carGripMin, acceleration_speed, carTurnSpeed, driftTurnAcceleration, DriftSmokeTime, driftTurnSpeed, carTurnSpeedMax, CarTurnSpeedChange;
    public float MaxSpeedMeterValue, ForceSpeed, carCurrentGrip, carCurrentDriftSpeed;

    public float trimTurnSpeed, trimSlowGrip;
    public int turnTime;

    //EFFECT
    public ParticleSystem[] Effects;
    public TrailRenderer[] BlackLineEffects;
    public float CarBodyRotateSpeed = 1.2f, CarBodyRotateMax = 0.7f;//These values are set from CarControl in setUp
    GameObject carbody;

    /// <summary>
    /// Gates FixedUpdate so that no physics runs before setUp has found the transforms it needs.
    /// </summary>
    bool isSetUpReady = false;
    public float intensity;

    public Skidmarks teRightSide;
    public Skidmarks teRightFront;
    public Skidmarks teLeftSide;
    public Skidmarks teLeftFront;
    public Transform SkidRR;
    public Transform SkidRL;
    /// <summary>
    /// Each index is returned by AddSkidMark and passed back on the next call so the same mark
    /// keeps going. Update sets both to -1 when intensity falls below zero, which starts a fresh
    /// mark next time.
    /// </summary>
    private int skidIndexRR;
    private int skidIndexRL;
    public Material[] SkidMarkColors;

    /// <summary>
    /// Base divisor of the speed-arrow boost in HitSpeedArrow.
    /// </summary>
    private const float SPEEDARROW_EFFECT = 2.5f;
    private const float MAX_VELOCITYPOINT_DISTANCE = 20;
    /// <summary>
    /// Seconds, compared against Time.time in Update.
    /// </summary>
    private const int OIL_COOLDOWN = 2;
    private const float SPEEDARROW_COOLDOWN = 0.5f;
    /// <summary>
    /// Rigidbody speed above which jumpCar stops scaling the nose tilt with speed and uses a fixed
    /// 18.5 degrees.
    /// </summary>
    private const float MAX_JUMPCARSPEEDROTATE = 37.0f;

    bool OilCooldown = false;
    float OilCoolDownStart;
    //Speedarrow
    bool SpeedarrowCooldown = false;
    float SpeedarrowCoolDownStart;

    /// <summary>
    /// RPM is a normalised engine value, capped at 1 during the race. previousRPM and RPMVelocity
    /// carry the SmoothDamp state from one frame to the next.
    /// </summary>
    private float RPM = 0, previousRPM = 0, RPMVelocity;
    private float targetRPM = 0;
    /// <summary>
    /// Set to OFFROAD_RPM while a vastaheitto turn is taken and cleared by StoppaaVastaheitto. It
    /// reaches the outside only through GetBonusRPM.
    /// </summary>
    private float BonusRPM = 0;


    /// <summary>
    /// Also reused as the default startline tempo and as the BonusRPM amount.
    /// </summary>
    private const float OFFROAD_RPM = 0.3f;
    private const float MAX_RPM = 1;
    [RangeAttribute(0f, 1f)]
    public float MinRPM = 0;

    /// <summary>
    /// Ratio of drift speed to MaxSpeedMeterValue, fed to the speedometer. It is forced to 0 before
    /// the race starts.
    /// </summary>
    private float CarSpeed = 0;

    public float startlineVariance;
    public float startlineMaxRpm;
    public float startlineTempo;

    /// <summary>
    /// Only ever cleared, in CheckCurrentDriftSpeed after the race finishes.
    /// </summary>
    bool EngineRunning = true;

    /// <summary>
    /// Recomputed every FixedUpdate as offsets from the car to its LookPoint and SidePoint
    /// children. Their length is the distance to those points, so it scales every force built from
    /// them.
    /// </summary>
    Vector3 dir, sideDir;

    /// <summary>
    /// Set to carCtrl.Sidefriction while drifting and to DEFAULT_SIDEFRICTION otherwise. It
    /// multiplies grip in the strong-slip branch of MoveCar.
    /// </summary>
    public float Sidefriction = 1.0f;
    private Surface previousSurface;

    //Object points
    Transform velocitypointTrans;
    Transform lookPointTrans, sidePointTrans;

    /// <summary>
    /// Four slots of ground codes written by SetCarPlaceGroundChecks. They are read by
    /// checkCarPlaceGround, GetcarPlaceGroundValue and IsAllWheelsSameGround.
    /// </summary>
    public int[] carPlaceGround = new int[4];
    /// <summary>
    /// Scales the sideways damping in MoveCar when slip exceeds 5.
    /// </summary>
    private const float SIDEFRICTION = 0.015f;
    public float DEF_DRIFT_SPEED, DEF_GRIP, DEF_NORMAL_TURN_SPEED;
    [RangeAttribute(0f, 1f)]
    public float OffRoadSlower = .2f;

    CarValuesHandler ValuesHandlr;
    [HideInInspector]
    public CarFXHandler FXHandlr;
    const float DEFAULT_SIDEFRICTION = 1.0f;

    Vector3 VelocityRef;
    /// <summary>
    /// The CarSideVelocity setter keeps AbsCarSideVelocity in step with the signed side speed, so
    /// readers never take the absolute value themselves.
    /// </summary>
    float velocityDirFloat, AbsCarSideVelocity, _carSideVelocity;

    CarControl carCtrl;
    /// <summary>
    /// Converts drift speed into the km/h figure; for example, 20 becomes 140.
    /// </summary>
    const int SPEED_CALCULATE_VALUE = 7;
    bool IsWheelSpin = false;

    /// <summary>
    /// Seconds since airStartTime, used in FixedUpdate to raise and then lower the body during a
    /// jump.
    /// </summary>
    float airTimer;
    float airStartTime;
    float jumpTime;

    /// <summary>
    /// Static, so its value is shared by every PlayerControl. setUp clears it so that the first
    /// getOrginalCarValues call applies the asphalt values.
    /// </summary>
    public static bool isCarOrginalValues = false;
    bool isPlayingDriftEffects = false;

    AiControl AiC;
    private int AiNum = 0;

    /// <summary>
    /// Index of this car's entry in GameManager.RaceHighScore, used by CheckCurrentPosition.
    /// </summary>
    private int highscorelistNum = 0;
    public int CurrentPosition = 0;
    private int TempPosition = 0;

    /// <summary>
    /// Static running score of the current drift. DriftBoostTrigger banks it and resets it to 0.
    /// </summary>
    public static float DriftScore = 0;
    /// <summary>
    /// Multiplier on side speed times frame time when adding to DriftScore.
    /// </summary>
    public float DriftscoreTimer = 10;
    [RangeAttribute(0f, 100f)]
    public int DriftScoreShowLimit = 20;
    /// <summary>
    /// Sum of the floored drift scores banked during this race, reported to quests in FinishRace.
    /// </summary>
    int DriftInRace = 0;

    public static float lastUpdatePositionTime = 0;

    /// <summary>
    /// With the two flags below, this tracks the vastaheitto state. The flags are armed by
    /// TarkistaVastaheittoMahdollisuus, used by turnCarLeft and turnCarRight, and cleared by
    /// StoppaaVastaheitto.
    /// </summary>
    public RaceCentral.Enums.TurningAction PreviousDriftingDirection = RaceCentral.Enums.TurningAction.No;
    public bool vastaheittoVasemmalleMahdollinen = false;
    public bool vastaheittoOikealleMahdollinen = false;


    /// <summary>
    /// Returns carCtrl.EngineSound, or null when none is set. carCtrl is only assigned in setUp, so
    /// this must not be called before that.
    /// </summary>
    public FMODAsset GetEngineSound()
    {
        FMODAsset temp;
        if (carCtrl.EngineSound != null)
        {
            temp = carCtrl.EngineSound;
        }
        else
        {
            temp = null;
        }

        return temp;
    }

    public float GetMinRPM()
    {
        return MinRPM;
    }

    /// <summary>
    /// Starts grip at 80% of carGripMin; for example, a minimum of 10 gives 8.
    /// </summary>
    void SetStartCurrentSpeed()
    {
        carCurrentGrip = carGripMin * 0.8f;
    }

    private static Dictionary<string, int> yp;


    /// <summary>
    /// Revs the engine at the start line before the race. When RPMVelocity is nearly at rest
    /// (between -0.15 and 0.1), it picks a new target. A target below MinRPM + startlineVariance is
    /// replaced by a random value between MinRPM and startlineMaxRpm; otherwise the target drops
    /// back to MinRPM, so the revs rise and fall. The smoothing time is 1 - startlineTempo; for
    /// example, Rally's 0.47 gives 0.53 s. With the Race class values, every target is below the
    /// threshold, so each settle draws a new random target.
    /// </summary>
    void StartSmoothRPM(float variance = 0.1f, float start_max_rpm = 1, float tempo = 0.1f)
    {
        if (RPMVelocity < 0.1f && RPMVelocity > -0.15f)
        {
            if (targetRPM < MinRPM + startlineVariance)
            {
                targetRPM = UnityEngine.Random.Range(MinRPM, startlineMaxRpm);
            }
            else
            {
                targetRPM = MinRPM;
            }
        }
        RPM = Mathf.SmoothDamp(RPM, targetRPM, ref RPMVelocity, (1 - startlineTempo));
    }

    public float GetCarSpeed()
    {
        return CarSpeed;
    }

    /// <summary>
    /// Example: a drift speed of 30 with MaxSpeedMeterValue 60 gives CarSpeed 0.5. Speed lines show
    /// only above FXHandlr.SpeedlineShowLimit and while not airborne. Each branch checks activeSelf
    /// before SetActive, so the object is toggled only when its state actually changes.
    /// </summary>
    void CalculateCarSpeed()
    {
        if (GameManager.IsRaceStart)
        {
            CarSpeed = (carCurrentDriftSpeed / MaxSpeedMeterValue);

            if (CarSpeed > FXHandlr.SpeedlineShowLimit)
            {
                if (CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
                {
                    if (!FXHandlr.BodyEffects.EffectSpeedLines.activeSelf)
                    {
                        FXHandlr.BodyEffects.EffectSpeedLines.SetActive(true);
                    }
                }
                else
                {
                    if (FXHandlr.BodyEffects.EffectSpeedLines.activeSelf)
                    {
                        FXHandlr.BodyEffects.EffectSpeedLines.SetActive(false);
                    }
                }
            }
            else
            {
                if (FXHandlr.BodyEffects.EffectSpeedLines.activeSelf)
                {
                    FXHandlr.BodyEffects.EffectSpeedLines.SetActive(false);
                }
            }
        }
        else
        {
            if (FXHandlr.BodyEffects.EffectSpeedLines.activeSelf)
            {
                FXHandlr.BodyEffects.EffectSpeedLines.SetActive(false);
            }
            CarSpeed = 0;
        }
    }

    /// <summary>
    /// Stops the wheel spin, refreshes surface effects and ends any drift without forcing it. It
    /// then hides the speed lines and reports the race's banked drift total to the quest checker.
    /// </summary>
    public void FinishRace()
    {
        StartWheelSpin(false);
        CheckEffects();
        stopDrift(false);
        if (FXHandlr.BodyEffects.EffectSpeedLines.activeSelf)
        {
            FXHandlr.BodyEffects.EffectSpeedLines.SetActive(false);
        }

        QuestManager.instance.Checker.QuestCheck(QuestType.DriftInRace, DriftInRace);
    }

    /// <summary>
    /// Launch sequence: spin the wheels, enter drift for the start smoke, add the asphalt speed
    /// smoke, refresh effects, then apply the launch impulse.
    /// </summary>
    public void PlayStartRaceEffects()
    {
        instance.StartWheelSpin(true);
        startDrift();

        if (CarSurface.Surface == Surface.Asphalt)
        {
            TrackManager.instance.TrackEffects.CreateCarSpeedSmokeEffect();
        }

        CheckEffects();
        StartRaceCarBoost();
    }

    /// <summary>
    /// Truncates toward zero; for example, a drift speed of 20.9 gives 146.
    /// </summary>
    public int GetCarKMHSpeed()
    {
        return (int)(carCurrentDriftSpeed * SPEED_CALCULATE_VALUE);
    }

    /// <summary>
    /// Refreshes every surface effect handler from the current state. On asphalt it restores the
    /// body rotation. On any surface other than asphalt or trim, the negative intensity makes the
    /// next non-drifting Update clamp it to 0 and reset both skid indices, which ends the current
    /// skid marks.
    /// </summary>
    void CheckEffects()
    {
        FXHandlr.setSandEffects();
        FXHandlr.setGraveEffects();
        FXHandlr.setGravelEffects();
        FXHandlr.setGrassEffects();
        FXHandlr.setSnowOffroadEffects();
        FXHandlr.setSnowEffects();
        FXHandlr.SetOnScreenGrass();
        FXHandlr.SetOnScreenMud();
        FXHandlr.SetOnScreenSnow();
        if (CarSurface.Surface == Surface.Asphalt)
        {
            carBodyTrans.localRotation = FXHandlr.carBodyDefaultRotate;
        }
        else if (CarSurface.Surface != Surface.Trim)
        {
            intensity = -0.2f;
        }
    }

    /// <summary>
    /// Example: with DEF_DRIFT_SPEED 10, this applies an impulse of dir × 5 and sets ForceSpeed to
    /// 12. ForceSpeed stays at 12 until a surface or booster method changes it.
    /// </summary>
    void StartRaceCarBoost()
    {
        carRigidbody.AddForce(dir * DEF_DRIFT_SPEED * .5f, ForceMode2D.Impulse);
        ForceSpeed = DEF_DRIFT_SPEED * 1.2f;
        ScreenEffectsAnimator.SetTrigger("SlowerBoost");
    }

    /// <summary>
    /// Brakes the car with an impulse opposite to its velocity. For example, OffRoadSlower 0.2 with
    /// a frame time of 0.015 gives 0.2 × 0.015 × 67 ≈ 0.2 times the velocity. It is subscribed to
    /// CarManager's off-road cut event in setUp.
    /// </summary>
    public void CutOffRoadHit()
    {
        carRigidbody.AddForce(-carRigidbody.velocity * OffRoadSlower * Time.deltaTime * 67f, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Banks the finished drift. It adds the raw score to the player's lifetime drift distance
    /// (when stats are loaded), checks the continuous-drift quest with the floored score, adds that
    /// floored score to DriftInRace, then zeroes the score and hides it on the HUD.
    /// </summary>
    void DriftBoostTrigger()
    {
        if (PlayerProgression.LocalPlayerStats != null)
        {
            PlayerProgression.LocalPlayerStats.driftDistance += DriftScore;
        }
        QuestManager.instance.Checker.QuestCheck(QuestType.DriftContinuously, Mathf.FloorToInt(DriftScore));
        DriftInRace += Mathf.FloorToInt(DriftScore);
        DriftScore = 0;
        InGameUIManager.instance.InGameHUD.HideDriftScore();
    }

    /// <summary>
    /// Every surface change goes through here so that effects are refreshed right after the new
    /// surface is stored.
    /// </summary>
    void SetCarSurface(Surface paramSurface)
    {
        _carSurface.Surface = paramSurface;
        CheckEffects();
    }

    /// <summary>
    /// Signed sideways speed in the car's local y axis, written each LateUpdate. The setter also
    /// stores its magnitude.
    /// </summary>
    private float CarSideVelocity
    {
        get { return _carSideVelocity; }
        set
        {
            _carSideVelocity = value;
            if (value < 0)
            {
                AbsCarSideVelocity = -value;
            }
            else
            {
                AbsCarSideVelocity = value;
            }
        }
    }

    /// <summary>
    /// True only on asphalt, trim, gravel or snow while not airborne. It decides whether Update may
    /// lay skid marks.
    /// </summary>
    private bool IsDriftSurface
    {
        get
        {
            if (CarSurface.Surface == Surface.Asphalt ||
                CarSurface.Surface == Surface.Trim ||
                CarSurface.Surface == Surface.Gravel ||
                CarSurface.Surface == Surface.Snow)
            {
                if (CarSurface.SurfaceAction == SurfaceAction.Air)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// setUp must run before the handlers' SetUp, and both before the asphalt values are applied.
    /// The switch then tunes the start-line engine revving by car class, with unknown classes
    /// falling back to the Street values.
    /// </summary>
    void Start()
    {
        setUp();
        ValuesHandlr.SetUp();
        FXHandlr.SetUp();

        getOrginalCarValues();
        SetStartCurrentSpeed();

        switch (GameManager.selectedCar.CarClass)
        {
            case CarClass.Street:
                startlineVariance = 0.6f;
                startlineMaxRpm = 1.13f;
                startlineTempo = OFFROAD_RPM;
                break;
            case CarClass.Rally:
                startlineVariance = 0.7f;
                startlineMaxRpm = 0.6f;
                startlineTempo = 0.47f;
                break;
            case CarClass.Race:
                startlineVariance = 2;
                startlineMaxRpm = 0.9f;
                startlineTempo = 0.52f;
                break;
            default:
                startlineVariance = 0.6f;
                startlineMaxRpm = 1.13f;
                startlineTempo = OFFROAD_RPM;
                break;
        }
    }

    void Update()
    {
        // Skid marks grow while the car is drifting or sliding sideways faster than
        // carCtrl.SkidMarkSideSpeed, and only on a drift surface. Intensity is clamped to 0.5
        // before adding, so it tops out at 0.52. It rises by 0.02 per frame, so it takes about 25
        // frames to climb from 0 to 0.5.
        if (isPlayingDriftEffects && IsDriftSurface || AbsCarSideVelocity > carCtrl.SkidMarkSideSpeed && IsDriftSurface)
        {
            if (intensity > 0.5f)
            {
                intensity = 0.5f;
            }
            intensity = intensity + 0.02f;
            if (IsDriftSurface)
            {
                skidIndexRR = teRightSide.AddSkidMark(SkidRR.position, carTransform.forward, intensity, skidIndexRR);
                skidIndexRL = teLeftSide.AddSkidMark(SkidRL.position, carTransform.forward, intensity, skidIndexRL);
            }
        }
        else
        {
            // Outside a slide, marks fade by 0.05 per frame. They stop at once on a non-drift
            // surface. Below zero, intensity is clamped and both indices are reset, so the next
            // mark starts fresh.
            intensity = intensity - 0.05f;
            if (intensity > 0)
            {
                if (IsDriftSurface)
                {
                    skidIndexRR = teRightSide.AddSkidMark(SkidRR.position, carTransform.forward, intensity, skidIndexRR);
                    skidIndexRL = teLeftSide.AddSkidMark(SkidRL.position, carTransform.forward, intensity, skidIndexRL);
                }
                else
                {
                    intensity = 0;
                }
            }

            if (intensity < 0)
            {
                intensity = 0;
                skidIndexRL = -1;
                skidIndexRR = -1;
            }
        }

        // Banks the drift score once the skid marks have faded to zero, or at once on gravel when
        // the car is no longer in drift.
        if (intensity == 0 && DriftScore > 0 || CarSurface.Surface == Surface.Gravel && DriftScore > 0 && CarSurface.SurfaceAction != SurfaceAction.Drift)
        { 
            DriftBoostTrigger();
        }
        else if (AbsCarSideVelocity > carCtrl.SkidMarkSideSpeed)
        {
            if (CarSurface.SurfaceAction == SurfaceAction.Drift)
            {
                DriftScore += AbsCarSideVelocity * Time.deltaTime * DriftscoreTimer;
            }
            else
            {
                DriftScore += AbsCarSideVelocity * Time.deltaTime * DriftscoreTimer;
            }
        }

        #region TimerCalculations
        //Counting time for Oil Cooldown
        if (OilCooldown && Time.time - OilCoolDownStart > OIL_COOLDOWN)
        {
            OilCooldown = false;
        }

        //Counting time for Arrow Cooldown
        if (SpeedarrowCooldown && Time.time - SpeedarrowCoolDownStart > SPEEDARROW_COOLDOWN)
        {
            SpeedarrowCooldown = false;
        }
        #endregion

        #region Values
        // RPM is computed before speed, and both before the HUD is updated at the end of this
        // method.
        CalculateRPM();
        CalculateCarSpeed();

        // The HUD score appears only after the score passes DriftScoreShowLimit, so short slides
        // stay hidden.
        if (AbsCarSideVelocity > carCtrl.SkidMarkSideSpeed && DriftScore > DriftScoreShowLimit && CarSurface.SurfaceAction != SurfaceAction.Air)
        {
            InGameUIManager.instance.InGameHUD.ShowDriftscore();
            InGameUIManager.instance.InGameHUD.UpdateDriftScore(DriftScore);
        }

        // Off asphalt and gravel, the body shakes with speed. On those two surfaces, any leftover
        // jump or off-road tilt is reset instead.
        if (GameManager.IsRaceStart)
        {
            CheckCurrentDriftSpeed();

            if (CarSurface.Surface != Surface.Asphalt && CarSurface.Surface != Surface.Gravel)
            {
                FXHandlr.OffRoadShakeEffect(carBodyTrans, carCtrl.offroadShake, carCtrl.offroadShakeTrim, carCtrl.offroadShakeLimit, carRigidbody.velocity.magnitude, CarSurface.Surface);
            }
            else
            {
                CheckCarBodyRotate();
            }
        }
        InGameUIManager.instance.InGameHUD.SpeedOMeter.UpdateSpeedoMeter(CarSpeed);
        #endregion
    }

    /// <summary>
    /// Runs after Update so the velocity point and camera follow the car's latest physics state.
    /// </summary>
    void LateUpdate()
    {
        SetVelocityPointPosition();
    }

    #region Normal setups
    /// <summary>
    /// Finds or adds the value and effect handlers on this object. It then resolves the car objects
    /// by name, using the last character of this object's name; for example, a name ending in 1
    /// looks up "Car1", "Car1/LookPoint" and "Car1/SidePoint". It copies start values from
    /// CarControl and hooks the off-road cut event. It calls SetStartCurrentSpeed itself, so Start
    /// applies the same starting grip twice.
    /// </summary>
    public void setUp()
    {
        carCtrl = GameObject.Find("GameManager").GetComponent<CarControl>();
        if (GetComponent<CarValuesHandler>() != null)
        {
            ValuesHandlr = GetComponent<CarValuesHandler>();
        }
        else
        {
            ValuesHandlr = gameObject.AddComponent<CarValuesHandler>();
        }

        //Add CarFXHandler or take reference to variable if the script already exist.
        if (GetComponent<CarFXHandler>() != null)
        {
            FXHandlr = GetComponent<CarFXHandler>();
        }
        else
        {
            FXHandlr = gameObject.AddComponent<CarFXHandler>();
        }

        carTransform = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1)).GetComponent<Transform>();
        carRigidbody = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1)).GetComponent<Rigidbody2D>();
        frontRightTrigger = GameObject.Find("frontRightTrigger").GetComponent<Transform>();
        frontLeftTrigger = GameObject.Find("frontLeftTrigger").GetComponent<Transform>();
        velocitypointTrans = GameObject.Find("CarVelocityPoint").GetComponent<Transform>();
        lookPointTrans = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1) + "/LookPoint").GetComponent<Transform>();
        sidePointTrans = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1) + "/SidePoint").GetComponent<Transform>();
        BlackLineEffects = carTransform.gameObject.GetComponentsInChildren<TrailRenderer>();
        Effects = carTransform.gameObject.GetComponentsInChildren<ParticleSystem>();
        // Hands each named particle system under the car to its matching CarFXHandler slot. Names
        // not listed are ignored.
        for (int i = 0; i < Effects.Length; i++)
        {
            switch (Effects[i].name)
            {
                case "TyreSmokeR":
                    FXHandlr.TyreSmokeRight = Effects[i].emission;
                    break;
                case "TyreSmokeL":
                    FXHandlr.TyreSmokeLeft = Effects[i].emission;
                    break;
                case "SandEffect":
                    FXHandlr.SandEffect = Effects[i].emission;
                    break;
                case "SparkL":
                    FXHandlr.SparkEffectL = Effects[i];
                    break;
                case "SparkR":
                    FXHandlr.SparkEffectR = Effects[i];
                    break;
                case "SandJump":
                    FXHandlr.SandJump = Effects[i];
                    break;
                case "SandLandL":
                    FXHandlr.SandLandL = Effects[i];
                    break;
                case "SandLandR":
                    FXHandlr.SandLandR = Effects[i];
                    break;
                case "GrassEffect":
                    FXHandlr.GrassEffect = Effects[i].emission;
                    break;
                case "GravelEffect":
                    FXHandlr.GravelEffect = Effects[i].emission;
                    break;
                case "Gravel-dustDriftL":
                    FXHandlr.GravelDriftEffectL = Effects[i].emission;
                    break;
                case "Gravel-dustDriftR":
                    FXHandlr.GravelDriftEffectR = Effects[i].emission;
                    break;
                case "Snow-dustDriftL":
                    FXHandlr.SnowDriftEffectL = Effects[i].emission;
                    break;
                case "Snow-dustDriftR":
                    FXHandlr.SnowDriftEffectR = Effects[i].emission;
                    break;
                case "SnowEffect":
                    FXHandlr.SnowEffect = Effects[i].emission;
                    break;
                case "SnowBigEffect":
                    FXHandlr.SnowBig = Effects[i].emission;
                    break;
                case "OffRoadHIT":
                    FXHandlr.OffRoadHit = Effects[i];
                    break;
                case "GraveSandEffect":
                    FXHandlr.GraveOffroadEffect = Effects[i].emission;
                    break;
            }
        }
        FXHandlr.SetGrassScreenEffects(FXHandler.instance.GrassScreenFX.gameObject);
        // The body path includes carCtrl.carBody's name, so that object must be a child of the car
        // with a CarBody/Body hierarchy beneath it.
        carBodyTrans = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1) + "/" +
                            carCtrl.carBody.name + "/CarBody").transform;
        carBodyChassisTrans = GameObject.Find("Car" + gameObject.name.Substring(gameObject.name.Length - 1) + "/" +
                            carCtrl.carBody.name + "/CarBody/Body").transform;
        FXHandlr.BodyEffects = carTransform.gameObject.GetComponentInChildren<CarBodyEffects>();

        // Resets the static flag so that getOrginalCarValues applies the asphalt values even when
        // the car is already on asphalt.
        isCarOrginalValues = false;
        airTimer = 0;
        FXHandlr.CarRigidbody = carBodyChassisTrans.GetComponentInChildren<Rigidbody>();
        // These defaults are the values that jumps, landings and tilts later restore.
        FXHandlr.carBodyDefaultRotate = carBodyTrans.localRotation;
        FXHandlr.carBodyChassisDefaultPosition = carBodyChassisTrans.localPosition;
        FXHandlr.carBodyDefaultPosition = carBodyTrans.localPosition;
        WheelTurningScript = carBodyTrans.parent.GetComponentInChildren<WheelTurning>();

        MinRPM = carCtrl.MinRPM;
        CarBodyRotateSpeed = carCtrl.CarBodyRotateSpeed;
        CarBodyRotateMax = carCtrl.CarBodyRotateMax;
        // isSetUpReady is set only after every reference above has been found, and only then does
        // FixedUpdate start moving the car.
        _carSurface.SurfaceBooster = SurfaceBooster.None;
        isSetUpReady = true;

        CarManager.instance.OnOffroadCutHit += CutOffRoadHit;
        CarManager.instance.OnOffroadCutHit += FXHandlr.PlayOffRoadEffect;

        SetStartCurrentSpeed();
    }
    #endregion

    #region Car Turning and Drifting
    /// <summary>
    /// Before the race, only the direction vectors and the airborne body motion are updated, so the
    /// car does not move.
    /// </summary>
    void FixedUpdate()
    {
        if (isSetUpReady)
        {
            dir = lookPointTrans.position - carTransform.position;
            sideDir = sidePointTrans.position - carTransform.position;

            if (GameManager.IsRaceStart)
            {
                // A drift ends on its own once grip has recovered to the default and no steering
                // is held.
                if (carCurrentGrip >= DEF_GRIP && CarTurning.TurningAction == TurningAction.No)
                {
                    stopDrift(false);
                }

                MoveCar();
            }


            // Raises the body while airTimer is below half of jumpTime and lowers it afterwards.
            // For example, with jumpTime 0.6, the z position gains 0.24 per step at 0.1 s and
            // loses 0.24 per step at 0.5 s.
            if (CarSurface.SurfaceAction == RaceCentral.Enums.SurfaceAction.Air)
            {
                airTimer = Time.time - airStartTime;
                carBodyTrans.localPosition = new Vector3(FXHandlr.carBodyDefaultPosition.x, FXHandlr.carBodyDefaultPosition.y,
                    carBodyTrans.localPosition.z + ((jumpTime / 2) - airTimer) * 1.2f);
                FXHandlr.JumpRotate(carBodyTrans);
            }
        }
    }

    #region Drifting
    /// <summary>
    /// Does nothing if the car is already drifting. On asphalt, gravel and snow, it starts the
    /// drift effects and switches to driftTurnSpeed; snow also checks whether a vastaheitto can be
    /// armed. Every surface gets the drift side friction and the Drift action.
    /// </summary>
    public void startDrift()
    {
        if (CarSurface.SurfaceAction != SurfaceAction.Drift)
        {
            if (CarSurface.Surface == Surface.Asphalt)
            {
                isPlayingDriftEffects = true;
                FXHandlr.playDriftEffects(CarSurface.Surface, isPlayingDriftEffects);
                carTurnSpeed = driftTurnSpeed;
            }
            else if (CarSurface.Surface == Surface.Gravel)
            {
                isPlayingDriftEffects = true;
                FXHandlr.playDriftEffects(CarSurface.Surface, isPlayingDriftEffects);
                carTurnSpeed = driftTurnSpeed;
            }
            else if (CarSurface.Surface == Surface.Snow)
            {
                isPlayingDriftEffects = true;
                FXHandlr.playDriftEffects(CarSurface.Surface, isPlayingDriftEffects);
                carTurnSpeed = driftTurnSpeed;
                TarkistaVastaheittoMahdollisuus();
            }

            Sidefriction = carCtrl.Sidefriction;
            _carSurface.SurfaceAction = SurfaceAction.Drift;
        }
    }

    /// <summary>
    /// Acts only when no vastaheitto direction is recorded. Turning left arms
    /// vastaheittoOikealleMahdollinen and turning right arms vastaheittoVasemmalleMahdollinen, each
    /// clearing the other flag. A flag that is already armed is left alone.
    /// </summary>
    private void TarkistaVastaheittoMahdollisuus()
    {
        if (PreviousDriftingDirection == TurningAction.No)
        {
            if (!vastaheittoOikealleMahdollinen && CarTurning.TurningAction == TurningAction.Left)
            {
                vastaheittoOikealleMahdollinen = true;
                vastaheittoVasemmalleMahdollinen = false;
                return;
            }
            if (!vastaheittoVasemmalleMahdollinen && CarTurning.TurningAction == TurningAction.Right)
            {
                vastaheittoOikealleMahdollinen = false;
                vastaheittoVasemmalleMahdollinen = true;
                return;
            }
        }
    }

    /// <summary>
    /// Clears both flags, the recorded direction and BonusRPM, and sets the turn speed to 1.1 ×
    /// driftTurnSpeed. When called from stopDrift, that turn speed is then replaced by
    /// DEF_NORMAL_TURN_SPEED.
    /// </summary>
    private void StoppaaVastaheitto()
    {
        vastaheittoOikealleMahdollinen = false;
        vastaheittoVasemmalleMahdollinen = false;
        BonusRPM = 0;
        PreviousDriftingDirection = TurningAction.No;
        carTurnSpeed = driftTurnSpeed * 1.1f;
    }

    /// <summary>
    /// Ends a drift. A forced call also resets the turn speed, friction and effects when the car is
    /// not drifting, but never while airborne.
    /// </summary>
    void stopDrift(bool paramForceStop = false)
    {
        if (CarSurface.SurfaceAction == SurfaceAction.Drift || paramForceStop && CarSurface.SurfaceAction != SurfaceAction.Air)
        {
            StoppaaVastaheitto();
            Sidefriction = DEFAULT_SIDEFRICTION;
            isPlayingDriftEffects = false;
            FXHandlr.StopAllDriftEffects();
            carTurnSpeed = DEF_NORMAL_TURN_SPEED;
            _carSurface.SurfaceAction = SurfaceAction.Normal;
        }
    }
    #endregion

    #region Cars Turning, stop and jump methods
    /// <summary>
    /// Runs when the car leaves another surface for asphalt, or on the first call after setUp. It
    /// sets skid colour 0, applies the asphalt values, stores the surface and force-stops any
    /// drift. SkidMarkColors must hold at least three entries, since gravel uses 1 and snow uses 2.
    /// </summary>
    public void getOrginalCarValues()
    {
        if (CarSurface.Surface != Surface.Asphalt || !isCarOrginalValues)
        {
            teRightSide.SetSkidMarkColor(SkidMarkColors[0]);
            teLeftSide.SetSkidMarkColor(SkidMarkColors[0]);
            ValuesHandlr.getOrginalCarValues();
            isCarOrginalValues = true;
            SetCarSurface(Surface.Asphalt);
            stopDrift(true);
            FXHandlr.SetSpeedlineLimit(carCtrl.DEF_DRIFT_SPEED);
        }
    }

    /// <summary>
    /// Each surface setter does nothing when the car is already on that surface, so repeated
    /// trigger contacts apply the values only once.
    /// </summary>
    public void setSandCarValues()
    {
        if (CarSurface.Surface != Surface.Sand)
        {
            ValuesHandlr.setSandCarValues();
            SetCarSurface(RaceCentral.Enums.Surface.Sand);
            stopDrift(true);
            if (OnSandEnter != null)
            {
                OnSandEnter();
            }
        }
    }

    public void setGraveOffroadCarValues()
    {
        if (CarSurface.Surface != Surface.Grave)
        {
            ValuesHandlr.setGraveOffRoadCarValues();
            SetCarSurface(Surface.Grave);
            stopDrift(true);
            if (OnSandEnter != null)
            {
                OnSandEnter();
            }
        }
    }

    public void setGrassCarValues()
    {
        if (CarSurface.Surface != Surface.Grass)
        {
            ValuesHandlr.setGrassCarValues();
            SetCarSurface(Surface.Grass);
            // Grass ends the drift without forcing it, unlike sand, grave and snow off-road.
            stopDrift();
            if (OnGrassEnter != null)
            {
                OnGrassEnter();
            }
        }
    }

    /// <summary>
    /// Trim keeps any drift running. It only swaps the values, fires sparks and stores the surface.
    /// </summary>
    public void setTrimCarValues()
    {
        if (CarSurface.Surface != Surface.Trim)
        {
            ValuesHandlr.setTrimCarValues();
            FXHandlr.PlaySparkEffects();
            SetCarSurface(Surface.Trim);
        }
    }

    public void setGravelCarValues()
    {
        if (CarSurface.Surface != Surface.Gravel)
        {
            // Gravel and snow colour the skid marks and end the drift before the surface is
            // stored. Both use GravelDriftSpeed as the speed-line limit.
            teRightSide.SetSkidMarkColor(SkidMarkColors[1]);
            teLeftSide.SetSkidMarkColor(SkidMarkColors[1]);
            ValuesHandlr.setGravelCarValues();
            stopDrift();
            SetCarSurface(Surface.Gravel);
            FXHandlr.SetSpeedlineLimit(carCtrl.GravelDriftSpeed);
        }
    }

    public void setSnowCarValues()
    {
        if (CarSurface.Surface != Surface.Snow)
        {
            teRightSide.SetSkidMarkColor(SkidMarkColors[2]);
            teLeftSide.SetSkidMarkColor(SkidMarkColors[2]);
            ValuesHandlr.setWinterCarValues();
            stopDrift();
            SetCarSurface(Surface.Snow);
            FXHandlr.SetSpeedlineLimit(carCtrl.GravelDriftSpeed);
        }
    }

    public void setSnowOffroadCarValues()
    {
        if (CarSurface.Surface != Surface.SnowOffroad)
        {
            ValuesHandlr.setWinterOffroadCarValues();
            SetCarSurface(Surface.SnowOffroad);
            stopDrift(true);
        }
    }

    /// <summary>
    /// The first check reduces to the current action not being Left. Switching to Left while the
    /// turn speed differs from driftTurnSpeed and the last vastaheitto went Right ends it. For
    /// example, after a Right vastaheitto sets 1.15 × driftTurnSpeed, steering left clears it.
    /// Turning forces are applied only in the race and on the ground. The chassis is tilted by code
    /// only when it has no 3D rigidbody.
    /// </summary>
    public void turnCarLeft()
    {
        if (CarTurning.TurningAction == TurningAction.No || CarTurning.TurningAction != TurningAction.Left)
        {
            _carTurning.TurningAction = TurningAction.Left;
            if (carTurnSpeed != driftTurnSpeed && PreviousDriftingDirection == TurningAction.Right)
            {
                StoppaaVastaheitto();
            }
        }
        WheelTurningScript.TurnFrontWheels(CarTurning.TurningAction);
        if (GameManager.IsRaceStart && CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
        {
            ValuesHandlr.TurnCar(CarTurning.TurningAction);
            if (FXHandlr.CarRigidbody == null)
            {
                FXHandlr.TiltCarChasisRight(carBodyChassisTrans, CarBodyRotateMax, CarBodyRotateSpeed, carCtrl.CarBodyMovingMax);
            }

        }

        // Once armed, every left call keeps the boosted turn speed of 1.15 × driftTurnSpeed,
        // records Left and sets BonusRPM.
        if (vastaheittoVasemmalleMahdollinen)
        {
            carTurnSpeed = driftTurnSpeed * 1.15f;
            PreviousDriftingDirection = TurningAction.Left;
            BonusRPM = OFFROAD_RPM;
            return;
        }
    }

    /// <summary>
    /// Mirrors turnCarLeft with the sides swapped, including a Left vastaheitto being ended by
    /// steering right.
    /// </summary>
    public void turnCarRight()
    {
        if (CarTurning.TurningAction == TurningAction.No || CarTurning.TurningAction != TurningAction.Right)
        {
            _carTurning.TurningAction = TurningAction.Right;
            if (carTurnSpeed != driftTurnSpeed && PreviousDriftingDirection == TurningAction.Left)
            {
                StoppaaVastaheitto();
            }
        }
        WheelTurningScript.TurnFrontWheels(CarTurning.TurningAction);
        if (GameManager.IsRaceStart && CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
        {
            ValuesHandlr.TurnCar(CarTurning.TurningAction);
            if (FXHandlr.CarRigidbody == null)
            {
                FXHandlr.TiltCarChasisLeft(carBodyChassisTrans, CarBodyRotateMax, CarBodyRotateSpeed, carCtrl.CarBodyMovingMax);
            }
        }

        if (vastaheittoOikealleMahdollinen)
        {
            carTurnSpeed = driftTurnSpeed * 1.15f;
            PreviousDriftingDirection = TurningAction.Right;
            BonusRPM = OFFROAD_RPM;
            return;
        }
    }

    /// <summary>
    /// Steers the car along a ditch. When both front triggers exist, the turn goes toward the side
    /// whose trigger is nearer the inner corner, and a tie keeps the given direction. Steering the
    /// same way divides the multiplier by 15, steering the other way zeroes it, and the second tire
    /// halves it. It is then scaled by 2 × CarSpeed. For example, 3 → 0.2 → 0.1 → 0.1 at CarSpeed
    /// 0.5. Positive torque turns left, and grip is set to 1.2 × DEF_GRIP.
    /// </summary>
    public void turnCarInDitch(RaceCentral.Enums.TurningAction ditchTurnDirection, Vector2 innerCornerPoint, bool firstTireInDitch, float turningMultiplier, float speedBoostMultiplier)
    {
        if (GameManager.IsRaceStart && CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
        {
            if ((frontRightTrigger && frontLeftTrigger))
            {
                if ((Vector2.Distance(innerCornerPoint, frontRightTrigger.position) > Vector2.Distance(innerCornerPoint, frontLeftTrigger.position)))
                {
                    ditchTurnDirection = RaceCentral.Enums.TurningAction.Left;
                }
                else if (Vector2.Distance(innerCornerPoint, frontRightTrigger.position) < Vector2.Distance(innerCornerPoint, frontLeftTrigger.position))
                {
                    ditchTurnDirection = RaceCentral.Enums.TurningAction.Right;
                }
            }

            float CorrectTurnMultiplier = 1.0f;
            if (CarTurning.TurningAction == ditchTurnDirection)
            {
                turningMultiplier /= 15;
            }
            else if (CarTurning.TurningAction != TurningAction.No)
            {
                turningMultiplier = 0;
            }

            if (firstTireInDitch == false)
            {
                turningMultiplier /= 2.0f;
                CorrectTurnMultiplier *= 1.5f;
            }

            turningMultiplier *= 2 * CarSpeed;

            switch (ditchTurnDirection)
            {
                case RaceCentral.Enums.TurningAction.No:
                    Debug.Log("EI PITÄISI TULLA TÄHÄN");
                    break;
                case RaceCentral.Enums.TurningAction.Left:
                    carRigidbody.AddTorque(carTurnSpeed * Time.deltaTime * 67 * turningMultiplier * 60f);
                    FXHandlr.TiltCarChasisLeft(carBodyChassisTrans, CarBodyRotateMax * CorrectTurnMultiplier, CarBodyRotateSpeed * 1.2f, carCtrl.CarBodyMovingMax);
                    break;
                case RaceCentral.Enums.TurningAction.Right:
                    carRigidbody.AddTorque(((-carTurnSpeed) * Time.deltaTime * 67 * turningMultiplier) * 60f);
                    FXHandlr.TiltCarChasisRight(carBodyChassisTrans, CarBodyRotateMax * CorrectTurnMultiplier, CarBodyRotateSpeed * 1.2f, carCtrl.CarBodyMovingMax);
                    break;
                default:
                    break;
            }
            carCurrentGrip = DEF_GRIP * 1.2f;
            BonusBoostBySpeed(speedBoostMultiplier);
        }
    }

    /// <summary>
    /// Straightens the wheels and the values handler only in the race and on the ground. The
    /// turning state is cleared in any case.
    /// </summary>
    public void DoNotTurn()
    {
        if (CarTurning.TurningAction != TurningAction.No)
        {
            _carTurning.TurningAction = TurningAction.No;
        }

        if (CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air && GameManager.IsRaceStart)
        {
            WheelTurningScript.SetFrontWheelsDefault();
            ValuesHandlr.NoTurn();
            if (FXHandlr.CarRigidbody == null)
            {
                FXHandlr.RotateChasisDefault(carBodyChassisTrans, CarBodyRotateSpeed);
            }
        }
    }

    /// <summary>
    /// Tilts the body by half the speed in degrees; for example, a speed of 20 gives 10 degrees, up
    /// to 18.5 at the limit. It then ends the drift, nudges the skid intensity negative, marks the
    /// car airborne, and schedules stopJump by name after jumpTime.
    /// </summary>
    public void jumpCar()
    {
        if (carRigidbody.velocity.magnitude < MAX_JUMPCARSPEEDROTATE)
        {
            carBodyTrans.Rotate(-Vector3.right * (carRigidbody.velocity.magnitude * 0.50f));
        }
        else
        {
            carBodyTrans.Rotate(-Vector3.right * 18.50f);
        }

        stopDrift(false);
        intensity = -0.02f;
        airStartTime = Time.time;
        FXHandlr.PlaySparkEffects();
        _carSurface.SurfaceAction = SurfaceAction.Air;
        jumpTime = calculateJumpTime();
        Invoke("stopJump", jumpTime);
    }

    /// <summary>
    /// Example: a speed of 20 gives 2.2 × 0.2 = 0.44 s. Speeds of about 36.4 and above hit the 0.8
    /// s cap.
    /// </summary>
    float calculateJumpTime()
    {
        float temp = 2.2f * (carRigidbody.velocity.magnitude * 0.01f);
        if (temp > 0.8f)
        {
            temp = 0.8f;
        }
        return temp;
    }

    /// <summary>
    /// On landing, the car drifts again unless it is on sand or grass. Boosters touched while
    /// airborne are applied now, since HitSpeedArrow skips the boost while in the air. The body is
    /// then returned to its default pose.
    /// </summary>
    void stopJump()
    {
        if (CarSurface.Surface != Surface.Sand && CarSurface.Surface != Surface.Grass)
        {
            intensity = -0.02f;
            startDrift();
        }
        else
        {
            intensity = -0.02f;
            _carSurface.SurfaceAction = SurfaceAction.Normal;
        }
        FXHandlr.PlaySparkEffects();
        if (CarSurface.SurfaceBooster == SurfaceBooster.SpeedArrow)
        {
            HitSpeedArrow();
        }
        else if (CarSurface.SurfaceBooster == SurfaceBooster.Oil)
        {
            HitOil();
        }
        if (OnCarLanded != null)
        {
            OnCarLanded(jumpTime);
        }
        carBodyTrans.localPosition = FXHandlr.carBodyDefaultPosition;
        carBodyTrans.localRotation = FXHandlr.carBodyDefaultRotate;
    }
    #endregion

    /// <summary>
    /// Forward speed is the velocity along the car's local x axis, so it is negative when the car
    /// moves backward.
    /// </summary>
    void CheckCurrentDriftSpeed()
    {
        carCurrentDriftSpeed = carTransform.InverseTransformDirection(carRigidbody.velocity).x;

        if (GameManager.IsRaceFinish && carCurrentDriftSpeed < MinRPM && EngineRunning)
        {
            EngineRunning = false;
        }
                
    }

    /// <summary>
    /// Pushes along dir by ForceSpeed × frame time × 67. Sideways slip above 5 is damped in
    /// proportion to grip × Sidefriction × 0.015; for example, slip 8 with grip 10 gives a force of
    /// -1.2 × sideDir. Slip of 5 or less is cancelled with the full -slip × sideDir. In the air,
    /// half of ForceSpeed is applied with no frame-time scaling.
    /// </summary>
    void MoveCar()
    {
        if (CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
        {
            carRigidbody.AddForce(dir * ForceSpeed * Time.deltaTime * 67f, ForceMode2D.Force);
            if (AbsCarSideVelocity > 5f)
            {
                carRigidbody.AddForce(sideDir * (-CarSideVelocity) * (carCurrentGrip * Sidefriction) * SIDEFRICTION, ForceMode2D.Force);
            }
            else
            {
                carRigidbody.AddForce(sideDir * (-CarSideVelocity), ForceMode2D.Force);
            }
        }
        else
        {
            carRigidbody.AddForce(dir * ForceSpeed / 2, ForceMode2D.Force);
        }
    }

    /// <summary>
    /// Snaps the body back to its default rotation on drift surfaces, but only once the car is
    /// grounded.
    /// </summary>
    void CheckCarBodyRotate()
    {
        if (CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air && carBodyTrans.localRotation != FXHandlr.carBodyDefaultRotate)
        {
            carBodyTrans.localRotation = FXHandlr.carBodyDefaultRotate;
        }
    }
    #endregion

    #region Environment setups
    /// <summary>
    /// slot must be 0 to 3, matching the length of carPlaceGround.
    /// </summary>
    public void SetCarPlaceGroundChecks(int slot, int paramSetValue)
    {
        carPlaceGround[slot] = paramSetValue;
    }

    /// <summary>
    /// Scans the slots in order. The first 3, 2, 4 or 11 found is returned at once. Otherwise the
    /// result is the last 1, 8 or 9 seen, or 0 if none. For example, [1, 0, 9, 0] gives 9, and [1,
    /// 2, 9, 0] gives 2.
    /// </summary>
    public int checkCarPlaceGround()
    {
        int temp = 0;
        for (int i = 0; i < carPlaceGround.Length; i++)
        {
            if (carPlaceGround[i] == 0 && temp == 0)
            {
                temp = 0;
            }
            else
            {
                if (carPlaceGround[i] == 3)
                {
                    return 3;
                }
                if (carPlaceGround[i] == 2)
                {
                    return 2;
                }
                if (carPlaceGround[i] == 4)
                {
                    return 4;
                }
                if (carPlaceGround[i] == 11)
                {
                    return 11;
                }
                if (carPlaceGround[i] == 1)
                {
                    temp = 1;
                }
                else if (carPlaceGround[i] == 8)
                {
                    temp = 8;
                }
                else if (carPlaceGround[i] == 9)
                {
                    temp = 9;
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// True only when every slot holds the integer value of paramSurface.
    /// </summary>
    public bool IsAllWheelsSameGround(RaceCentral.Enums.Surface paramSurface)
    {
        bool temp = true;
        for (int i = 0; i < carPlaceGround.Length; i++)
        {
            if (carPlaceGround[i] != (int)paramSurface)
            {
                return false;
            }
        }
        return temp;
    }

    public int GetcarPlaceGroundValue(int paramCarPlace)
    {
        return carPlaceGround[paramCarPlace];
    }
    #endregion
    #region Game Values

    #region Game distance and position calculations
    public float CheckDistanceNextCheckPoint(Vector2 carVector, Vector2 TargetVector)
    {
        return Vector2.Distance(carVector, TargetVector);
    }

    public void setHighscorelistNum(int paramListNum)
    {
        highscorelistNum = paramListNum;
    }

    /// <summary>
    /// Starts at the entry count and subtracts one for each entry this car beats: more laps; the
    /// same lap and a higher checkpoint; or the same lap and checkpoint with a shorter distance to
    /// the next checkpoint. Comparing with itself never subtracts, so beating three of four entries
    /// gives position 1.
    /// </summary>
    private void CheckCurrentPosition()
    {
        TempPosition = GameManager.RaceHighScore.Count;

        for (int i = 0; i < GameManager.RaceHighScore.Count; i++)
        {
            if (GameManager.RaceHighScore[highscorelistNum].Lap > GameManager.RaceHighScore[i].Lap)
            {
                TempPosition--;
                continue;
            }
            else if (GameManager.RaceHighScore[highscorelistNum].CurrentCheckpoint > GameManager.RaceHighScore[i].CurrentCheckpoint &&
                GameManager.RaceHighScore[highscorelistNum].Lap == GameManager.RaceHighScore[i].Lap)
            {
                TempPosition--;
                continue;
            }
            else if (GameManager.RaceHighScore[highscorelistNum].CheckpointDistance < GameManager.RaceHighScore[i].CheckpointDistance &&
                GameManager.RaceHighScore[highscorelistNum].CurrentCheckpoint == GameManager.RaceHighScore[i].CurrentCheckpoint &&
                GameManager.RaceHighScore[highscorelistNum].Lap == GameManager.RaceHighScore[i].Lap)
            {
                TempPosition--;
                continue;
            }
        }
        CurrentPosition = TempPosition;
        InGameUIManager.instance.UpdateCurrentPositionText(CurrentPosition);
    }

    public int getCurrentPlayerPosition()
    {
        return CurrentPosition;
    }

    #endregion

    #region Car boosters
    //Starts or stops tire spin
    public void StartWheelSpin(bool paramIsSpin)
    {
        // Only changes are forwarded, so repeated calls do not restart the wheel animation.
        if (IsWheelSpin != paramIsSpin)
        {
            IsWheelSpin = paramIsSpin;
            WheelTurningScript.StartWheelRotate(paramIsSpin);
        }
    }
    #region Oil
    /// <summary>
    /// The event and splash are throttled by the cooldown. Zero grip, the Oil booster and the drift
    /// start are applied on every call, including from stopJump after an airborne hit.
    /// </summary>
    public void HitOil()
    {
        if (!OilCooldown)
        {
            if (OnOilEntered != null)
            {
                OnOilEntered();
            }
            ScreenEffectsAnimator.SetTrigger("OilSplash");
            OilCooldown = true;
            OilCoolDownStart = Time.time;
        }
        _carSurface.SurfaceBooster = SurfaceBooster.Oil;
        carCurrentGrip = 0;
        startDrift();
    }

    public void ExitOil()
    {
        _carSurface.SurfaceBooster = SurfaceBooster.None;
    }
    #endregion

    #region Speedarrow
    public void HitSpeedArrow()
    {
        // The booster is recorded even in the air, so that stopJump can apply it on landing.
        _carSurface.SurfaceBooster = SurfaceBooster.SpeedArrow;
        if (!SpeedarrowCooldown && CarSurface.SurfaceAction != SurfaceAction.Air)
        {
            SpeedarrowCoolDownStart = Time.time;
            SpeedarrowCooldown = true;
            // Example: a speed of 30 with a drift speed of 30 adds 30 / (2.5 + 0.3) ≈ 10.7 to
            // ForceSpeed. The added amount shrinks as forward speed rises.
            ForceSpeed += carRigidbody.velocity.magnitude / (SPEEDARROW_EFFECT + (carCurrentDriftSpeed * 0.01f));
            if (carCurrentDriftSpeed > 25)
            {
                ScreenEffectsAnimator.Play("SpeedLinesAnimation");
            }
            else
            {
                ScreenEffectsAnimator.SetTrigger("SlowerBoost");
            }
            TrackManager.instance.TrackEffects.CreateCarSpeedSmokeEffect();
            OnBoost();
        }
    }

    public void ExitSpeedArrow()
    {
        _carSurface.SurfaceBooster = SurfaceBooster.None;
    }
    #endregion

    /// <summary>
    /// Replaces ForceSpeed rather than adding to it. For example, DEF_DRIFT_SPEED 10 with
    /// multiplier 4 at CarSpeed 0.5 gives 12.
    /// </summary>
    public void BonusBoostBySpeed(float speedMultiplier)
    {
        if (CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air)
        {
            ForceSpeed = DEF_DRIFT_SPEED + (speedMultiplier * GetCarSpeed());
        }
    }

    public void ExitBonusBoost()
    {
        _carSurface.SurfaceBooster = SurfaceBooster.None;
    }
    #endregion

    void SetVelocityPointPosition()
    {
        // Targets a point ahead of the car by velocity / (1 + drift speed × 0.01). For example, a
        // velocity of (20, 0) at drift speed 20 gives an offset of about (16.7, 0). The 0.001 s
        // smoothing time makes the point nearly snap there.
        velocitypointTrans.position = Vector3.SmoothDamp(velocitypointTrans.position,
            carTransform.position + ((Vector3)carRigidbody.velocity / (1 + (carCurrentDriftSpeed * 0.01f))), ref VelocityRef, 0.001f);

        // Side speed is refreshed here, after physics, for the next frame's Update and
        // FixedUpdate. The camera is then moved manually by the frame time.
        CarSideVelocity = carTransform.InverseTransformDirection(carRigidbody.velocity).y;
        ProCamera2D.Instance.Move(Time.deltaTime);
    }

    /// <summary>
    /// During the race, RPM is drift speed / MaxSpeedMeterValue + MinRPM, capped at 1 and smoothed
    /// from the last value over 0.5 s; for example, 30 / 60 + 0.2 gives 0.7 before smoothing.
    /// Before the start, the start-line revving runs. After the finish, RPM is left unchanged.
    /// </summary>
    void CalculateRPM()
    {
        if (GameManager.IsRaceStart)
        {
            if (CarSurface.Surface != Surface.Asphalt || CarSurface.Surface != Surface.Gravel)
            {
                RPM = carCurrentDriftSpeed / MaxSpeedMeterValue;
                RPM += MinRPM;

                if (RPM >= 1)
                {
                    RPM = 1;
                }

                RPM = Mathf.SmoothDamp(previousRPM, RPM, ref RPMVelocity, 0.5f);
            }
            else
            {
                RPM = UnityEngine.Random.Range(MinRPM, MinRPM + OFFROAD_RPM);
            }
        }
        else if (!GameManager.IsRaceFinish)
        {
            StartSmoothRPM(0.1f, 1, .1f);
        }
        // Stored every frame so the next frame's SmoothDamp starts from this value.
        previousRPM = RPM;
    }

    public float GetRPM()
    {
        return RPM;
    }

    public float GetBonusRPM()
    {
        return BonusRPM;
    }

    #endregion

}
