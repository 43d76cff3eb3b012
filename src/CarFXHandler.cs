/*
 * Drives a car's visual effects: surface particle emitters, drift tyre effects, sparks, a shared
 * on-screen debris emitter, and the tilt and shake of a car body Transform. Most methods read the
 * current surface from the PlayerControl found by SetUp, so SetUp must run before them. Each
 * surface method switches its emitter to its rate on the matching surface once the race has
 * started, and to zero otherwise, every time it is called. All emission changes go through
 * SetEffectRate, which leaves an emitter alone when its constant rate already matches. The body
 * methods move a passed-in Transform by small steps per call and restore it against the default
 * rotation and chassis position held in the hidden fields.
 */
using UnityEngine;

public class CarFXHandler : MonoBehaviour {
	/// <summary>
	/// Rest rotation of the body. RotateChasisDefault snaps to it once a tilt is nearly undone, and
	/// OffRoadShakeEffect resets to it before each jitter.
	/// </summary>
	[HideInInspector]
	public Quaternion carBodyDefaultRotate;
	/// <summary>
	/// While tilting, the chassis y and z are pinned to this position and only x moves;
	/// RotateChasisDefault restores it fully.
	/// </summary>
	[HideInInspector]
	public Vector3 carBodyChassisDefaultPosition;
	[HideInInspector]
	public Vector3 carBodyDefaultPosition;

	/// <summary>
	/// Shake multipliers in OffRoadShakeEffect: 30 for sand or grass, 15 for trim.
	/// </summary>
	private const float OFFROAD_SHAKE = 30.0f;
	private const float TRIM_SHAKE = 15.0f;
	private float rotateValue;
	private float RotateX;
	private float RotateY;

	/// <summary>
	/// Dead zone for the return-to-rest checks, applied both to the quaternion y component and to
	/// local x.
	/// </summary>
	const float MIN_CHECK = 0.01f;

	#region CarEffect Variables

	/// <summary>
	/// Shared zero curve used to switch any emitter off through SetEffectRate.
	/// </summary>
	private ParticleSystem.MinMaxCurve ZeroRate = new ParticleSystem.MinMaxCurve(0);

	public ParticleSystem.MinMaxCurve TyreSmokeRate = new ParticleSystem.MinMaxCurve(15.0f);
	public ParticleSystem.EmissionModule TyreSmokeRight;
	public ParticleSystem.EmissionModule TyreSmokeLeft;

	public ParticleSystem.MinMaxCurve SandEffectRate = new ParticleSystem.MinMaxCurve(10.0f);
	public ParticleSystem.EmissionModule SandEffect;

	public ParticleSystem.MinMaxCurve GravelEffectRate = new ParticleSystem.MinMaxCurve(10.0f);
	public ParticleSystem.EmissionModule GravelEffect;

	public ParticleSystem.MinMaxCurve GrassEffectRate = new ParticleSystem.MinMaxCurve(10.0f);
	public ParticleSystem.EmissionModule GrassEffect;

	public ParticleSystem.MinMaxCurve GraveOffroadEffectRate = new ParticleSystem.MinMaxCurve(10.0f);
	public ParticleSystem.EmissionModule GravelDriftEffectL;
	public ParticleSystem.EmissionModule GravelDriftEffectR;
	public ParticleSystem.EmissionModule GraveOffroadEffect;


	public ParticleSystem.MinMaxCurve SnowOffroadEffectRate = new ParticleSystem.MinMaxCurve(10.0f);
	public ParticleSystem.EmissionModule SnowDriftEffectL;
	public ParticleSystem.EmissionModule SnowDriftEffectR;
	public ParticleSystem.EmissionModule SnowEffect;

	/// <summary>
	/// Used for both the gravel and the snow drift emitters in playDriftEffects.
	/// </summary>
	public ParticleSystem.MinMaxCurve GravelDriftEffectRate = new ParticleSystem.MinMaxCurve(25.0f);
	public ParticleSystem.EmissionModule SnowBig;

	public ParticleSystem.EmissionModule OnScreenGrass;
	public ParticleSystem.MinMaxCurve GrassEffectOnScreenRate;
	public ParticleSystem.TextureSheetAnimationModule GrassTSAM;

	public ParticleSystem SparkEffectL;
	public ParticleSystem SparkEffectR;
	public ParticleSystem SandLandL;
	public ParticleSystem SandLandR;
	public ParticleSystem SandJump;
	public ParticleSystem OffRoadHit;

	/// <summary>
	/// Constants of SetSpeedlineLimit: a base of 0.2, plus drift speed scaled by 0.35 / 25.
	/// </summary>
	private const float MIN_SPEEDLINELIMIT = 0.2f;
	private const float SPEEDLINELIMIT_TIMER = 0.35f;

	private const float MAX_SPEEDLINELIMIT = 25.0f;

	/// <summary>
	/// Replaced by SetSpeedlineLimit; 0.6 holds only until that first call.
	/// </summary>
	public float SpeedlineShowLimit = 0.6f;
	#endregion CarEffect Variables

	public Rigidbody CarRigidbody;

	private PlayerControl PC;

	[HideInInspector]
	public CarBodyEffects BodyEffects;

	/// <summary>
	/// Must run before any method that reads PC.CarSurface; until then PC is null and those calls
	/// throw.
	/// </summary>
	public void SetUp() {
		PC = GetComponent<PlayerControl>();
	}

	/// <summary>
	/// EmissionModule is a struct, but its properties write through to the particle system, so
	/// assigning on this copy changes the live emitter. Only the constant part is compared, so two
	/// curves with equal constants count as equal.
	/// </summary>
	public void SetEffectRate(ParticleSystem.EmissionModule paramEffect, ParticleSystem.MinMaxCurve paramRate) {
		if (paramEffect.rateOverTime.constant != paramRate.constant) {
			paramEffect.rateOverTime = paramRate;
		}
	}

	public void SetRotate(Transform paramTrans, Quaternion paramTargetRotate) {
		paramTrans.localRotation = paramTargetRotate;
	}

	/// <summary>
	/// On sand after the race starts, this raises the sand emitter to SandEffectRate and, only on
	/// that change, calls playDriftEffects with false. The outer rate check makes that call happen
	/// once per entry onto sand rather than on every call. Sand has no case in playDriftEffects, so
	/// the call does nothing here. Before the start, or on any other surface, the emitter is
	/// zeroed.
	/// </summary>
	public void setSandEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Sand) {
			if (GameManager.IsRaceStart) {
				if (SandEffect.rateOverTime.constant != SandEffectRate.constant) {
					SetEffectRate(SandEffect, SandEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);
				}
			}
			else {

				if (SandEffect.rateOverTime.constant != 0) {
					SetEffectRate(SandEffect, ZeroRate);
				}
			}
		}
		else {
			if (SandEffect.rateOverTime.constant != 0) {
				SetEffectRate(SandEffect, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same pattern for the Grave surface. Here the playDriftEffects call deactivates the graveyard
	/// tyre object.
	/// </summary>
	public void setGraveEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Grave) {
			if (GameManager.IsRaceStart) {
				if (GraveOffroadEffect.rateOverTime.constant != GraveOffroadEffectRate.constant) {
					SetEffectRate(GraveOffroadEffect, GraveOffroadEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);
				}
			}
			else {
				if (GraveOffroadEffect.rateOverTime.constant != 0) {
					SetEffectRate(GraveOffroadEffect, ZeroRate);
				}
			}
		}
		else {
			if (GraveOffroadEffect.rateOverTime.constant != 0) {
				SetEffectRate(GraveOffroadEffect, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same pattern for gravel. The playDriftEffects call also zeroes both gravel drift emitters
	/// and hides the gravel tyre object.
	/// </summary>
	public void setGravelEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Gravel) {
			if (GameManager.IsRaceStart) {
				if (GravelEffect.rateOverTime.constant != GravelEffectRate.constant) {
					SetEffectRate(GravelEffect, GravelEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);
				}
			}
			else {
				if (GravelEffect.rateOverTime.constant != 0) {
					SetEffectRate(GravelEffect, ZeroRate);
				}
			}
		}
		else {
			if (GravelEffect.rateOverTime.constant != 0) {
				SetEffectRate(GravelEffect, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same pattern for grass. Grass has no playDriftEffects case, so only the emitter changes.
	/// </summary>
	public void setGrassEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Grass) {
			if (GameManager.IsRaceStart) {
				if (GrassEffect.rateOverTime.constant != GrassEffectRate.constant) {
					SetEffectRate(GrassEffect, GrassEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);
				}
			}
			else {
				if (GrassEffect.rateOverTime.constant != 0) {
					SetEffectRate(GrassEffect, ZeroRate);
				}
			}
		}
		else {
			if (GrassEffect.rateOverTime.constant != 0) {
				SetEffectRate(GrassEffect, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same pattern for SnowOffroad, which also has no playDriftEffects case; the emitter takes
	/// SnowOffroadEffectRate.
	/// </summary>
	public void setSnowOffroadEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.SnowOffroad) {
			if (GameManager.IsRaceStart) {
				if (SnowEffect.rateOverTime.constant != GrassEffectRate.constant) {
					SetEffectRate(SnowEffect, SnowOffroadEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);

				}
			}
			else {
				if (SnowEffect.rateOverTime.constant != 0) {
					SetEffectRate(SnowEffect, ZeroRate);
				}
			}
		}
		else {
			if (SnowEffect.rateOverTime.constant != 0) {
				SetEffectRate(SnowEffect, ZeroRate);
			}
		}
	}

	/// <summary>
	/// On Snow, the big snow emitter takes GravelEffectRate. The playDriftEffects call hides the
	/// snow tyre object and zeroes the snow drift emitters.
	/// </summary>
	public void setSnowEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Snow) {
			if (GameManager.IsRaceStart) {
				if (SnowBig.rateOverTime.constant != GravelEffectRate.constant) {
					SetEffectRate(SnowBig, GravelEffectRate);
					playDriftEffects(PC.CarSurface.Surface, false);

				}
			}
			else {
				if (SnowBig.rateOverTime.constant != 0) {
					SetEffectRate(SnowBig, ZeroRate);
				}
			}
		}
		else {
			if (SnowBig.rateOverTime.constant != 0) {
				SetEffectRate(SnowBig, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Pushes the rigidbody against paramSideDir with paramForce times 50 as a continuous force.
	/// For example, force 2 along (1,0,0) adds (-100,0,0). With no rigidbody assigned, nothing
	/// happens.
	/// </summary>
	public void RotateCarChasis(float paramForce, Vector3 paramSideDir) {
		if (CarRigidbody != null) {
			CarRigidbody.AddForce((paramSideDir) * -paramForce * 50, ForceMode.Force);
		}
	}

	/// <summary>
	/// Turns the chassis by paramRotateSpeed degrees per call, not scaled by frame time, while the
	/// quaternion's y component is at most paramMaxRotate; the limit is on that component, not on
	/// an angle. It also slides along its own right axis at paramRotateSpeed per second while x is
	/// below paramMaxMoving, and clamps x there if it goes past. With the default of 0, x only
	/// comes back to 0.
	/// </summary>
	public void TiltCarChasisRight(Transform paramChasis, float paramMaxRotate, float paramRotateSpeed, float paramMaxMoving = 0) {
		if (paramChasis.localRotation.y <= paramMaxRotate) {
			paramChasis.Rotate(Vector3.down * -paramRotateSpeed);
		}

		if (paramChasis.localPosition.x < paramMaxMoving) {
			paramChasis.Translate(Vector3.left * -paramRotateSpeed * Time.deltaTime);
			paramChasis.localPosition = new Vector3(paramChasis.localPosition.x, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
		}
		else if (paramChasis.localPosition.x > paramMaxMoving) {
			paramChasis.localPosition = new Vector3(paramMaxMoving, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
		}
	}

	/// <summary>
	/// Mirror of TiltCarChasisRight. It turns the other way while y is at least -paramMaxRotate,
	/// and slides toward -paramMaxMoving, clamping there.
	/// </summary>
	public void TiltCarChasisLeft(Transform paramChasis, float paramMaxRotate, float paramRotateSpeed, float paramMaxMoving = 0) {
		if (paramChasis.localRotation.y >= -paramMaxRotate) {
			paramChasis.Rotate(Vector3.down * paramRotateSpeed);
		}

		if (paramChasis.localPosition.x > -paramMaxMoving) {
			paramChasis.Translate(Vector3.left * paramRotateSpeed * Time.deltaTime);
			paramChasis.localPosition = new Vector3(paramChasis.localPosition.x, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
		}
		else if (paramChasis.localPosition.x < -paramMaxMoving) {
			paramChasis.localPosition = new Vector3(-paramMaxMoving, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
		}
	}

	/// <summary>
	/// Rotates paramRotateSpeed degrees per call toward zero y. It snaps to carBodyDefaultRotate as
	/// soon as y enters the ±0.01 dead zone, so it cannot swing back and forth around rest.
	/// </summary>
	public void RotateChasisDefault(Transform paramChasis, float paramRotateSpeed) {
		if (paramChasis.localRotation.y < -MIN_CHECK) {
			paramChasis.Rotate(Vector3.up * paramRotateSpeed);

			if (paramChasis.localRotation.y >= -MIN_CHECK) {
				paramChasis.localRotation = carBodyDefaultRotate;
			}
		}
		else if (paramChasis.localRotation.y > MIN_CHECK) {
			paramChasis.Rotate(Vector3.down * paramRotateSpeed);
			if (paramChasis.localRotation.y <= MIN_CHECK) {
				paramChasis.localRotation = carBodyDefaultRotate;
			}
		}

		// Moves x back toward 0 at paramRotateSpeed per second with y and z pinned. Once x is
		// within ±0.01, the whole default position is restored. The dead zone is centred on 0, not
		// on the default x.
		if (paramChasis.localPosition != carBodyChassisDefaultPosition) {
			if (paramChasis.localPosition.x < -MIN_CHECK) {
				paramChasis.Translate(Vector3.left * -paramRotateSpeed * Time.deltaTime);
				paramChasis.localPosition = new Vector3(paramChasis.localPosition.x, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
			}
			else if (paramChasis.localPosition.x > MIN_CHECK) {
				paramChasis.Translate(Vector3.left * paramRotateSpeed * Time.deltaTime);
				paramChasis.localPosition = new Vector3(paramChasis.localPosition.x, carBodyChassisDefaultPosition.y, carBodyChassisDefaultPosition.z);
			}
			else {
				paramChasis.localPosition = carBodyChassisDefaultPosition;
			}
		}
	}

	/// <summary>
	/// Skipped while airborne, so the body keeps its last pose in the air. Sand and grass use
	/// magnitude × 30 × paramOffRoadShake × frame time, and trim uses magnitude × 15 ×
	/// paramTrimShake × frame time. Any other surface gives 0, which only resets the rotation.
	/// Example: magnitude 10, shake 1 and frame time 0.02 give 6, clamped to a limit of 5, so each
	/// axis gets a random angle in [-5, 5].
	/// </summary>
	public void OffRoadShakeEffect(Transform paramCarBody, float paramOffRoadShake, float paramTrimShake, float paramShakeLimit, float paramMagnitude, RaceCentral.Enums.Surface paramSurface = RaceCentral.Enums.Surface.Sand) {
		if (PC.CarSurface.SurfaceAction != RaceCentral.Enums.SurfaceAction.Air) {
			rotateValue = 0;
			if (paramSurface == RaceCentral.Enums.Surface.Sand || paramSurface == RaceCentral.Enums.Surface.Grass) {
				rotateValue = paramMagnitude * OFFROAD_SHAKE * paramOffRoadShake * Time.deltaTime;
			}
			else if (paramSurface == RaceCentral.Enums.Surface.Trim) {
				rotateValue = paramMagnitude * TRIM_SHAKE * paramTrimShake * Time.deltaTime;
			}

			if (rotateValue > paramShakeLimit) {
				rotateValue = paramShakeLimit;
			}

			RotateX = UnityEngine.Random.Range(-rotateValue, rotateValue);
			RotateY = UnityEngine.Random.Range(-rotateValue, rotateValue);

			// Resetting first makes each frame's jitter replace the last instead of adding to it.
			paramCarBody.localRotation = carBodyDefaultRotate;
			paramCarBody.Rotate(Vector3.up * RotateX);
			paramCarBody.Rotate(Vector3.right * RotateY);
		}
	}

	/// <summary>
	/// Pitches the body 0.9 degrees per call about its local x axis, regardless of frame time.
	/// </summary>
	public void JumpRotate(Transform paramBody) {
		paramBody.Rotate(Vector3.right * 0.9f);
	}

	/// <summary>
	/// Chooses what to stop by the track type, not by the current surface. Only the Winter branch
	/// checks its tyre object for null; the other branches call SetActive on theirs directly.
	/// </summary>
	public void StopAllDriftEffects() {
		if (TrackManager.instance.TrackType == RaceCentral.Enums.TrackTypeCategorys.Asphalt) {
			SetEffectRate(TyreSmokeLeft, ZeroRate);
			SetEffectRate(TyreSmokeRight, ZeroRate);
			BodyEffects.AsphaltTiresEffect.SetActive(false);
		}
		else if (TrackManager.instance.TrackType == RaceCentral.Enums.TrackTypeCategorys.Gravel) {
			SetEffectRate(GravelDriftEffectL, ZeroRate);
			SetEffectRate(GravelDriftEffectR, ZeroRate);
			BodyEffects.GravelTiresEffect.SetActive(false);
		}
		else if (TrackManager.instance.TrackType == RaceCentral.Enums.TrackTypeCategorys.Graveyard) {
			SetEffectRate(TyreSmokeLeft, ZeroRate);
			SetEffectRate(TyreSmokeRight, ZeroRate);
			BodyEffects.GraveyardTiresEffect.SetActive(false);
		}
		else if (TrackManager.instance.TrackType == RaceCentral.Enums.TrackTypeCategorys.Winter) {
			SetEffectRate(SnowDriftEffectL, ZeroRate);
			SetEffectRate(SnowDriftEffectR, ZeroRate);
			if (BodyEffects.SnowTiresEffect != null) {
				BodyEffects.SnowTiresEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows (true) or hides (false) one surface's drift effects: the tyre object if assigned, and
	/// left and right emitters at their drift rate or at zero. Grave toggles only its object, and
	/// surfaces without a case are ignored.
	/// </summary>
	public void playDriftEffects(RaceCentral.Enums.Surface paramSurface, bool paramValue = true) {
		switch (paramSurface) {
			case RaceCentral.Enums.Surface.Asphalt:
				if (BodyEffects.AsphaltTiresEffect != null) {
					BodyEffects.AsphaltTiresEffect.SetActive(paramValue);
				}

				if (paramValue) {
					SetEffectRate(TyreSmokeLeft, TyreSmokeRate);
					SetEffectRate(TyreSmokeRight, TyreSmokeRate);
				}
				else {
					SetEffectRate(TyreSmokeLeft, ZeroRate);
					SetEffectRate(TyreSmokeRight, ZeroRate);
				}

				break;

			case RaceCentral.Enums.Surface.Gravel:
				if (BodyEffects.GravelTiresEffect != null) {
					BodyEffects.GravelTiresEffect.SetActive(paramValue);
				}

				if (paramValue) {
					SetEffectRate(GravelDriftEffectL, GravelDriftEffectRate);
					SetEffectRate(GravelDriftEffectR, GravelDriftEffectRate);
				}
				else {
					SetEffectRate(GravelDriftEffectL, ZeroRate);
					SetEffectRate(GravelDriftEffectR, ZeroRate);
				}
				break;

			case RaceCentral.Enums.Surface.Grave:
				if (BodyEffects.GraveyardTiresEffect != null) {
					BodyEffects.GraveyardTiresEffect.SetActive(paramValue);
				}
				break;

			case RaceCentral.Enums.Surface.Snow:
				if (BodyEffects.SnowTiresEffect != null) {
					BodyEffects.SnowTiresEffect.SetActive(paramValue);
				}

				if (paramValue) {
					SetEffectRate(SnowDriftEffectL, GravelDriftEffectRate);
					SetEffectRate(SnowDriftEffectR, GravelDriftEffectRate);
				}
				else {
					SetEffectRate(SnowDriftEffectL, ZeroRate);
					SetEffectRate(SnowDriftEffectR, ZeroRate);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Asphalt plays both spark systems, gravel plays SandJump, and any other surface plays
	/// nothing.
	/// </summary>
	public void PlaySparkEffects() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Asphalt) {
			SparkEffectL.Play();
			SparkEffectR.Play();
		}
		else if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Gravel) {
			SandJump.Play();
		}
	}

	/// <summary>
	/// Example: drift speed 10 gives 0.2 + 10 × 0.35 / 25 = 0.34, and 25 gives 0.55. There is no
	/// clamp, so higher speeds go past 0.55.
	/// </summary>
	public void SetSpeedlineLimit(float paramDrisftspeed) {
		SpeedlineShowLimit = MIN_SPEEDLINELIMIT + (paramDrisftspeed * SPEEDLINELIMIT_TIMER / MAX_SPEEDLINELIMIT);
	}

	/// <summary>
	/// Caches the emission and texture-sheet modules of the given effect, and throws if it has no
	/// ParticleSystem. The authored rate is copied before the emitter is zeroed, so
	/// GrassEffectOnScreenRate keeps the real rate; swapping those steps would store zero. Must run
	/// before any SetOnScreen method.
	/// </summary>
	public void SetGrassScreenEffects(GameObject paramScreenEffect) {
		OnScreenGrass = paramScreenEffect.GetComponent<ParticleSystem>().emission;
		GrassEffectOnScreenRate = paramScreenEffect.GetComponent<ParticleSystem>().emission.rateOverTime;
		SetEffectRate(OnScreenGrass, ZeroRate);
		GrassTSAM = paramScreenEffect.GetComponent<ParticleSystem>().textureSheetAnimation;
	}

	/// <summary>
	/// Starts the hit effect only when it is not already playing, so repeated calls do not restart
	/// it.
	/// </summary>
	public void PlayOffRoadEffect() {
		if (!OffRoadHit.isPlaying) {
			OffRoadHit.Play();
		}
	}
	/// <summary>
	/// Runs the shared on-screen emitter on sand with sprite row 4 and frames 0.25 to 0.5. Row and
	/// frames are set only when the rate changes to the on-screen rate, so if another SetOnScreen
	/// method already started it, they stay as they were. Away from sand, the emitter is cleared
	/// only on asphalt.
	/// </summary>
	public void SetOnScreenGrass() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Sand) {
			if (GameManager.IsRaceStart) {
				if (OnScreenGrass.rateOverTime.constant != GrassEffectOnScreenRate.constant) {
					SetEffectRate(OnScreenGrass, GrassEffectOnScreenRate);
					GrassTSAM.rowIndex = 4;
					GrassTSAM.frameOverTime = new ParticleSystem.MinMaxCurve(0.25f, 0.5f);
				}
			}
			else {
				if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
					SetEffectRate(OnScreenGrass, ZeroRate);
				}
			}
		}
		else if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Asphalt) {
			if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
				SetEffectRate(OnScreenGrass, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same shared emitter on grass, with row 5 and frames 0 to 0.25; it is cleared only on gravel.
	/// </summary>
	public void SetOnScreenMud() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Grass) {
			if (GameManager.IsRaceStart) {
				if (OnScreenGrass.rateOverTime.constant != GrassEffectOnScreenRate.constant) {
					SetEffectRate(OnScreenGrass, GrassEffectOnScreenRate);
					GrassTSAM.rowIndex = 5;
					GrassTSAM.frameOverTime = new ParticleSystem.MinMaxCurve(0, 0.25f);
				}
			}
			else {

				if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
					SetEffectRate(OnScreenGrass, ZeroRate);
				}
			}
		}
		else if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Gravel)

		{

			if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
				SetEffectRate(OnScreenGrass, ZeroRate);
			}
		}
	}

	/// <summary>
	/// Same shared emitter on SnowOffroad, with row 5 and frames 0.75 to 1; it is cleared only on
	/// snow.
	/// </summary>
	public void SetOnScreenSnow() {
		if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.SnowOffroad) {
			if (GameManager.IsRaceStart) {
				if (OnScreenGrass.rateOverTime.constant != GrassEffectOnScreenRate.constant) {
					SetEffectRate(OnScreenGrass, GrassEffectOnScreenRate);
					GrassTSAM.rowIndex = 5;
					GrassTSAM.frameOverTime = new ParticleSystem.MinMaxCurve(0.75f, 1);
				}
			}
			else {

				if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
					SetEffectRate(OnScreenGrass, ZeroRate);
				}
			}
		}
		else if (PC.CarSurface.Surface == RaceCentral.Enums.Surface.Snow)

		{

			if (OnScreenGrass.rateOverTime.constant != ZeroRate.constant) {
				SetEffectRate(OnScreenGrass, ZeroRate);
			}
		}
	}
}
