/*
 * Rotates the attached camera in short shakes after the player's car lands from a jump or the car
 * hits a fence, then snaps it back to the rotation it had at start. Start subscribes to the
 * landing and fence-hit events. Each handler adds to a shake budget and sets the shake strength,
 * and LateUpdate uses up each budget over the following frames. Jump and hit shakes run
 * independently, each on its own chosen axis, and both can apply in the same frame.
 */
using UnityEngine;

namespace BrireNia{
	public class CameraEffectsHandler : MonoBehaviour {
		//Decrease shake amount
		public float JumpShakeDecreaseFactor;
		public float JumpShakeAngle;

		//Length of the shake
		public float JumpShakeLength;

		//landing multiplier
		public float JumpLengthMultiplier;

		public float JumpshakeAmount;
		//Decrease shake amount
		public float HitShakeDecreaseFactor;
		public float HitShakeAngle;

		//Length of the shake
		public float HitShakeLength;

		//landing multiplier
		public float HitLengthMultiplier;

		public float HitShakeAmount;

		public float HitThreshold;


		private Camera mainCamera;

		/// <summary>
		/// A flag stays true while its shake still needs the camera rotation restored once its
		/// budget falls to 0.1 or below.
		/// </summary>
		private bool inJumpShake, inHitShake;
		private float jumpShake, hitShake;

		/// <summary>
		/// Per-frame Euler offsets in degrees. Only the axis chosen for the shake being applied
		/// gets a nonzero value.
		/// </summary>
		private float XAxisFrequency=0, ZAxisFrequency=0, YAxisFrequency=0;

		/// <summary>
		/// Captured once in Start. Every finished shake resets the camera to this rotation.
		/// </summary>
		private Quaternion origRotation;

		public enum Axis{X, Y, Z};
		public Axis JumpShakeAxis;
		public Axis HitShakeAxis;
		void Start(){
			mainCamera = GetComponent<Camera>();
			origRotation = mainCamera.transform.rotation;
			PlayerControl.instance.OnCarLanded += new PlayerControl.LandingAction(OnLandingEvent);
			CarManager.instance.OnFenceHit+= new CarManager.FenceHit(OnCollisionEvent);
		}

		void LateUpdate() {
			//Player Jump Shake
			if (jumpShake > 0.1) {
				switch(JumpShakeAxis){
				case Axis.X:
					XAxisFrequency = Mathf.Sin(JumpShakeAngle) * JumpShakeLength * Time.deltaTime;
					YAxisFrequency = 0;
					ZAxisFrequency = 0;
					break;
				case Axis.Y:
					YAxisFrequency = Mathf.Sin(JumpShakeAngle) * JumpShakeLength * Time.deltaTime;
					XAxisFrequency = 0;
					ZAxisFrequency = 0;
					break;
				case Axis.Z:
					ZAxisFrequency = Mathf.Sin(JumpShakeAngle) * JumpShakeLength * Time.deltaTime;
					XAxisFrequency = 0;
					YAxisFrequency = 0;
					break;
				}
				// Advancing by 0.8π and wrapping at 2π repeats every 5 frames (0, 0.8π, 1.6π,
				// 0.4π, 1.2π), giving sines of about 0, 0.59, -0.95, 0.95, -0.59, so the sign
				// flips almost every frame.
				JumpShakeAngle = (JumpShakeAngle + 0.8f * Mathf.PI) % (2 * Mathf.PI);
				// The offset is multiplied onto the current rotation, so offsets build up until
				// the end-of-shake reset.
				mainCamera.transform.rotation *= Quaternion.Euler (XAxisFrequency, YAxisFrequency, ZAxisFrequency);
				// Example: a budget of 1 with a decrease factor of 2 loses 2 per second and stops
				// after about 0.45 s, when it reaches 0.1.
				jumpShake -= Time.deltaTime * JumpShakeDecreaseFactor;
			} 
			//Player Hit Shake
			if (hitShake > 0.1) {
				switch(HitShakeAxis){
				case Axis.X:
					XAxisFrequency = Mathf.Sin(HitShakeAngle) * HitShakeLength * Time.deltaTime;
					YAxisFrequency = 0;
					ZAxisFrequency = 0;
					break;
				case Axis.Y:
					YAxisFrequency = Mathf.Sin(HitShakeAngle) * HitShakeLength * Time.deltaTime;
					XAxisFrequency = 0;
					ZAxisFrequency = 0;
					break;
				case Axis.Z:
					ZAxisFrequency = Mathf.Sin(HitShakeAngle) * HitShakeLength * Time.deltaTime;
					XAxisFrequency = 0;
					YAxisFrequency = 0;
					break;
				}
				HitShakeAngle = (HitShakeAngle + 0.8f * Mathf.PI) % (2 * Mathf.PI);
				mainCamera.transform.rotation *= Quaternion.Euler (XAxisFrequency, YAxisFrequency, ZAxisFrequency);
				hitShake -= Time.deltaTime * HitShakeDecreaseFactor;
			} 
			if (jumpShake <= 0.1 && inJumpShake) {
				inJumpShake = false;
				mainCamera.transform.rotation = origRotation;
			}
			if (hitShake <= 0.1 && inHitShake) {
				inHitShake = false;
				mainCamera.transform.rotation = origRotation;
			}
		}

		void HitShake(float force){
			// Only forces above HitThreshold start a shake. A hit that arrives while a hit shake
			// is running is ignored, force included.
			if (force > HitThreshold && !inHitShake) {
				inHitShake = true;
				hitShake += HitShakeAmount;
				// Strength is replaced, not added: force 3 with multiplier 2 gives up to 6 ×
				// deltaTime degrees per frame.
				HitShakeLength = force * HitLengthMultiplier;
			}
		}

		/*
        Occurs when the car hits the ground after a jump
        The longer the jump, the longer the shake
    */
		void Shake(float jumpTime){
			// Set even when jumpTime is 0. If no budget remains, the next LateUpdate then just
			// restores the original rotation.
			inJumpShake = true;
			if (jumpTime > 0) {
				// Unlike hits, repeated landings add to whatever jump budget is left.
				jumpShake += JumpshakeAmount;
				JumpShakeLength = jumpTime * JumpLengthMultiplier;
			}
		}


		private void OnLandingEvent(float value) {
			Shake(value);
		}

		private void OnCollisionEvent(float value, Vector3 paramPosition) {
			HitShake(value);
		}
	}
}
