/*
 * A lazily found singleton that starts confetti, trophy and boss particle effects. It keeps a list
 * of the systems started through it, so they can be replayed by name or stopped and hidden
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FXHandler : MonoBehaviour
{
	private enum OverlayTypes {Grass, Sand, Mud, Collision};

	#region Singleton
	static FXHandler _instance;
	/// <summary>
	/// The first access searches the scene. The result stays null if no FXHandler exists.
	/// </summary>
	public static FXHandler instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<FXHandler> ();
			}
			return _instance;
		}
	}
	#endregion


	public List<ParticleSystem> CurrentlyPlaying;

	public ParticleSystem Confetti;
	public ParticleSystem TrophyBackgroundFX;

	//For boss ending
	public ParticleSystem BossParticles;
	public ParticleSystem GrassScreenFX;

	[HeaderAttribute("Screen Overlay Animations")]
	public int SpeedlineThreshold = 25;
	public float WallHitThreshold = 0.5f;

	void Awake(){
	}

	/// <summary>
	/// Replays only listed systems whose GameObject name equals the string. A name with no match
	/// does nothing.
	/// </summary>
	public void SetFX(string effect){
		for (int i = 0; i < CurrentlyPlaying.Count; i++) {
			if (CurrentlyPlaying [i].name.Equals(effect)) {
				StartCoroutine(PlayFX(CurrentlyPlaying [i]));
			}
		}
	}

	IEnumerator PlayFX(ParticleSystem ps){
		ps.Play ();
		yield return new WaitForSeconds (ps.main.duration);
	}

	public void PlayConfetti(){
		// Each call appends, so repeated calls list the same system more than once until
		// StopAllSystems clears it.
		CurrentlyPlaying.Add (Confetti);
		Confetti.gameObject.SetActive (true);
		Confetti.Play ();
	}

	public void PlayTrophyFX(){
		CurrentlyPlaying.Add (TrophyBackgroundFX);
		TrophyBackgroundFX.gameObject.SetActive (true);
		TrophyBackgroundFX.Play ();
	}

	/* FOR REWARD FX*/
	public void PlayRewardFX(){
		CurrentlyPlaying.Add (Confetti);
		Confetti.gameObject.SetActive (true);
		Confetti.Play ();
	}

	public void ToggleBossParticles(bool play){
		if (play) {
			BossParticles.Play ();
		} else {
			BossParticles.Stop ();
		}
	}

	public void StopSystem(){
	}

	/// <summary>
	/// Hides and stops every listed system, then empties the list. Boss particles are not listed,
	/// so they are unaffected.
	/// </summary>
	public void StopAllSystems(){
		for (int i = 0; i < CurrentlyPlaying.Count; i++) {
			CurrentlyPlaying [i].gameObject.SetActive (false);
			CurrentlyPlaying [i].Stop ();
		}
		CurrentlyPlaying.Clear ();
	}
}
