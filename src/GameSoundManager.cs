/*
 * Drives in-race audio: picks a music track, creates the car, surface, impact, ambience and boss
 * sounds as BellariaSound wrappers, and feeds car telemetry into their parameters every frame.
 * Awake subscribes to events on PlayerControl, CarManager and GameManager, so those singletons
 * must exist by then, and chooses MusicAsset before Start loads the SFX and music. Update watches
 * the car's surface state and switches tyre loops when it changes, then pushes rpm and speed into
 * parameters. When the race finishes, the fanfare handler and DisableFX run in subscription order;
 * OnDisable stops and releases the music and ambience and removes all handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using Bellaria.FMOD;
using FMOD.Studio;
using RaceCentral;

public class GameSoundManager : SoundManager
{
	#region
	#region Variables

	/// <summary>
	/// Static, so the last chosen song outlives this component and the next race avoids repeating
	/// it.
	/// </summary>
	private static FMODAsset previousSong;
	FMODAsset[] allTracks;
	/// <summary>
	/// Also static: tracks played in the current cycle persist across instances until all have been
	/// played.
	/// </summary>
	private static List<FMODAsset> PlayedTracks = new List<FMODAsset>();

	// Singleton
	private static GameSoundManager _instance;
	/// <summary>
	/// Resolved lazily from the scene on first access and cached afterwards.
	/// </summary>
	public static GameSoundManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameSoundManager>();
			}
			return _instance;
		}
	}

	#endregion
	//----------------------------------------------------------
	#region MusicAssets 
	[Header("Music Assets")]
	public FMODAsset RallyMusicAsset;
	public FMODAsset GravelMusicAsset;
	public FMODAsset DiscoMusicAsset;
	public FMODAsset FourthMusicAsset;
	public FMODAsset JuustoMusicAsset;


	#endregion
	//----------------------------------------------------------

	#region SFXAssets
	[Header("Car")]
	public FMODAsset EngineSoundAsset;
	public FMODAsset TyreDriftAsphaltAsset;
	public FMODAsset TyreDriftGravelAsset;
	public FMODAsset TyreDriftGravelAssetSnow;
	public FMODAsset TyreGravelAsset;
	public FMODAsset TyreTrimAsset;
	public FMODAsset TyreOffroadAsset;
	public FMODAsset TyreSnowOffroadAsset;

	[Header("Boss")]
	public FMODAsset BossBattleIntro;
	public FMODAsset BossBattleLose;
	public FMODAsset BossBattleWin;

	[Header("SFX")]
	public FMODAsset ImpactConeAsset;
	public FMODAsset ImpactHaybaleAsset;
	public FMODAsset ImpactFenceAsset;
	public FMODAsset ImpactSnowBank;
	public FMODAsset SnowBankLean;

	public FMODAsset LandingAsset;
	public FMODAsset BoostAsset;
	public FMODAsset LapAsset;
	public FMODAsset FanfareAsset;
	public FMODAsset LameFanfareAsset;
	public FMODAsset HitSoundAsset;
	public FMODAsset OilSlickAsset;
	public FMODAsset CurtainDownAsset;
	public FMODAsset PersonalBestDing;
	public FMODAsset WorldRecordDing;
	public FMODAsset CoffinBreakAsset;
	public FMODAsset GraveyardImpactFenceAsset;
	public FMODAsset WhooshSoundAsset;

	[Header("Countdown")]
	public FMODAsset[] CountDownSounds;
	public FMODAsset AmbienceAsset;
	public FMODAsset GraveyardAmbienceAsset;

	[Header("Snapshots")]
	public FMODAsset GoSnapshotAsset;

	#endregion
	//----------------------------------------------------------

	#region SoundContainers
	private BellariaSound engine;
	private BellariaSound impactCone;
	private BellariaSound impactHaybale;
	private BellariaSound impactFence;
	private BellariaSound tyreDriftAsphalt;
	private BellariaSound tyreDriftGravel;
	private BellariaSound tyreDriftSnow;
	private BellariaSound tyreTrim;
	private BellariaSound tyreGravel;
	private BellariaSound tyreOffroad;
	private BellariaSound tyreSnowOffroad;
	private BellariaSound ambience;
	private BellariaSound snapshotAmbience;
	private BellariaSound impactSnowbank;
	private BellariaSound snowbankLean;
	private BellariaSound bossBattleIntro;
	private BellariaSound bossBattleWin;
	private BellariaSound bossBattleLose;
	private BellariaSound graveyardImpactFence;
	private BellariaSound coffinBreak;
	#endregion
	//----------------------------------------------------------

	#region Parameters
	private float rpm;
	private float speed;
	/// <summary>
	/// Set false by DisableFX so Update stops switching surfaces and pushing parameters after the
	/// race ends.
	/// </summary>
	private bool gameRunning = true;
	/// <summary>
	/// Holds the car state from the previous frame; UpdateParameters reads it before Update
	/// refreshes it.
	/// </summary>
	private CarState previousCarState;
	/// <summary>
	/// Tyre loops that StopAllSurfaces controls; tyreGravel is kept out and is started and stopped
	/// only by UpdateParameters and DisableFX.
	/// </summary>
	private BellariaSound[] surfaces;
	/// <summary>
	/// Maps rpm plus bonus rpm to the engine parameter while the race is running.
	/// </summary>
	public AnimationCurve GearBox;
	#endregion
	#endregion

	/// <summary>
	/// Draws a random index and accepts it only when that track is neither in PlayedTracks nor the
	/// previous song, otherwise recurses to draw again; once all five tracks have been played the
	/// list is cleared, but previousSong still blocks an immediate repeat of the last track.
	/// </summary>
	FMODAsset RandomSong()
	{
		// All Tracks Played
		if (PlayedTracks.Count == allTracks.Length)
		{
			PlayedTracks.Clear();
		}

		int rand = Random.Range(0, allTracks.Length);
		
		// Track Selected only play if not already played and not Same as previous
		if (!PlayedTracks.Contains(allTracks[rand]) && allTracks[rand] != previousSong)
		{
			PlayedTracks.Add(allTracks[rand]);
			previousSong = allTracks[rand];
			return allTracks[rand];
		}
		else
		{
			return RandomSong(); // Random again
		}
	}

	void Awake()
	{
		base.Awake();
		SetEvents();

		// Order here only sets the draw range; RandomSong picks uniformly by index.
		allTracks = new FMODAsset[] { RallyMusicAsset, GravelMusicAsset, DiscoMusicAsset, FourthMusicAsset, JuustoMusicAsset };

		// Set in Awake so MusicAsset is ready before Start calls LoadMusic.
		MusicAsset = RandomSong();
	}

	#region GameSoundManager
	void Start()
	{
		base.Start();
		LoadSFX();
		LoadMusic();
	}

	/// <summary>
	/// Both ambience sounds exist only after LoadSFX ran, so this guard skips teardown when Start
	/// never got that far; music and ambience stop immediately rather than fading.
	/// </summary>
	protected override void OnDisable()
	{
		if (snapshotAmbience != null && ambience != null)
		{
			SoundManager.currentMusic.stop(STOP_MODE.IMMEDIATE);
			SoundManager.currentMusic.release();
			ambience.StopAndRelease(false);
			snapshotAmbience.StopAndRelease(false);
		}

		base.OnDisable();

		ClearEvents();

	}

	/// <summary>
	/// Impact sounds take their hit strength through a "force" parameter; they are created stopped
	/// and started per hit.
	/// </summary>
	protected void LoadSFX()
	{
		impactCone = new BellariaSound(ImpactConeAsset, "force");
		impactHaybale = new BellariaSound(ImpactHaybaleAsset, "force");
		impactFence = new BellariaSound(ImpactFenceAsset, "force");
		impactSnowbank = new BellariaSound(ImpactSnowBank, "force");
		graveyardImpactFence = new BellariaSound(GraveyardImpactFenceAsset, "force");
		coffinBreak = new BellariaSound(CoffinBreakAsset);

		// The player's car can supply its own engine event, replacing the inspector asset.
		if(PlayerControl.instance.GetEngineSound() != null)
		{
			EngineSoundAsset = PlayerControl.instance.GetEngineSound();
		}

		// The engine starts at once only when SFX are enabled; its "rpm" parameter is driven every
		// frame by UpdateParameters.
		engine = new BellariaSound(EngineSoundAsset, "rpm", SFXEnabled);
		engine.SetVolume(1);


		tyreDriftAsphalt = new BellariaSound(TyreDriftAsphaltAsset, "rpm");
		// Gravel rolling follows "speed" rather than rpm and is started and stopped by
		// UpdateParameters depending on surface and motion.
		tyreGravel = new BellariaSound(TyreGravelAsset, "speed", startImmediatly: false);
		tyreDriftGravel = new BellariaSound(TyreDriftGravelAsset, "rpm");
		tyreDriftSnow = new BellariaSound(TyreDriftGravelAssetSnow, "rpm");
		tyreOffroad = new BellariaSound(TyreOffroadAsset, "rpm");
		tyreTrim = new BellariaSound(TyreTrimAsset, "speed");
		tyreSnowOffroad = new BellariaSound(TyreSnowOffroadAsset, "speed");
		surfaces = new BellariaSound[] { tyreDriftAsphalt, tyreDriftGravel, tyreOffroad, tyreTrim, tyreDriftSnow, tyreSnowOffroad };

		// Graveyard tracks get their own ambience event; all other track types share
		// AmbienceAsset.
		if (TrackManager.instance.TrackType == Enums.TrackTypeCategorys.Graveyard)
		{
			ambience = new BellariaSound(GraveyardAmbienceAsset, string.Empty, SFXEnabled);
		}
		else
		{
			ambience = new BellariaSound(AmbienceAsset, string.Empty, SFXEnabled);
		}
		
		// Created stopped; ToggleAmbience and PlayFanfareSound start it.
		snapshotAmbience = new BellariaSound(GoSnapshotAsset, string.Empty, false);
		ToggleAmbience(SFXEnabled);

		// Keeps an intro instance that PlayBossBattleIntro may already have created before this
		// ran.
		if (bossBattleIntro == null)
		{
			bossBattleIntro = new BellariaSound(BossBattleIntro, string.Empty, false);
		}

		bossBattleWin = new BellariaSound(BossBattleWin, string.Empty, false);
		bossBattleLose = new BellariaSound(BossBattleLose, string.Empty, false);
	}

	void Update()
	{
		if(gameRunning)
		{
			// Retoggles surface sounds only when surface or surface action changes, not every
			// frame.
			if (PlayerControl.instance.CarSurface.Surface != previousCarState.Surface || PlayerControl.instance.CarSurface.SurfaceAction != previousCarState.SurfaceAction)
			{
				ToggleSurface(PlayerControl.instance.CarSurface);
			}

			UpdateParameters();
			// Stored after UpdateParameters, so that method sees the state from one frame earlier.
			previousCarState = PlayerControl.instance.CarSurface;
		}
	}

	/// <summary>
	/// Mathf.Lerp clamps its fraction to 0..1, so with rpm 0.5 the tyre parameters become 0.6 (0.2
	/// to 1 range) and 0.75 for snow drift (0.5 to 1 range); rpm at or above 1 gives 1.
	/// </summary>
	private void UpdateParameters()
	{
		if (SFXEnabled)
		{
			rpm = PlayerControl.instance.GetRPM();
			speed = PlayerControl.instance.GetCarSpeed();
			float bonusRPM = PlayerControl.instance.GetBonusRPM();

			if (engine != null)
			{
				if(GameManager.IsRaceStart)
				{
					// During the race the summed rpm goes through the GearBox curve; before the
					// start raw rpm is written, so revving at the line skips the curve.
					engine.SetParameter(GearBox.Evaluate(rpm + bonusRPM));
				}
				else
				{
					engine.SetParameter(rpm);
				}				
			}


			if (tyreDriftAsphalt != null)
				tyreDriftAsphalt.SetParameter(Mathf.Lerp(0.2f, 1, rpm));

			if (tyreDriftGravel != null)
				tyreDriftGravel.SetParameter(Mathf.Lerp(0.2f, 1, rpm));

			if (tyreDriftSnow != null)
				tyreDriftSnow.SetParameter(Mathf.Lerp(0.5f, 1, rpm));

			if (tyreTrim != null)
			{
				tyreTrim.SetParameter(Mathf.Lerp(0.2f, 1, rpm));
			}

			// The gravel loop should sound only when the car was on gravel and touching the
			// ground; any other surface or being airborne falls to the branch that stops it.
			if (tyreGravel != null && previousCarState.Surface == Enums.Surface.Gravel && previousCarState.SurfaceAction != Enums.SurfaceAction.Air)
			{
				PLAYBACK_STATE state = tyreGravel.GetPlaybackState();
				if (speed != 0)
				{
					if (state != PLAYBACK_STATE.PLAYING && state != PLAYBACK_STATE.STARTING)
					{
						// Starts only from a stopped state; STARTING and PLAYING are excluded
						// above, and Start(false) itself ignores STOPPING.
						tyreGravel.Start(false);
					}
					
					tyreGravel.SetParameter(speed);
				}
				else  // not moving
				{
					if (state != PLAYBACK_STATE.STOPPED && state != PLAYBACK_STATE.STOPPING)
					{
						tyreGravel.Stop();
					}
				}

			}
			else if (tyreGravel != null)
			{
				// Stops with fade-out and skips the call when it is already stopped or stopping.
				PLAYBACK_STATE state = tyreGravel.GetPlaybackState();
				if (state != PLAYBACK_STATE.STOPPED && state != PLAYBACK_STATE.STOPPING)
				{
					tyreGravel.Stop();
				}
			}

			if (tyreOffroad != null)
			{
				tyreOffroad.SetParameter(Mathf.Lerp(0.2f, 1, rpm));
			}

			if (tyreSnowOffroad != null)
			{
				tyreSnowOffroad.SetParameter(Mathf.Lerp(0.2f, 1, rpm));
			}

		}

	}

	public void PlayTurboSound()
	{
		if (SFXEnabled)
		{
			PlayOneShot(BoostAsset);
		}
		
	}

	/// <summary>
	/// Chooses the impact event by track type: asphalt and winter share the cone sound, gravel uses
	/// the hay bale and graveyard the coffin, which has no force parameter; Start restarts the
	/// event on every hit.
	/// </summary>
	public void PlayObstacleImpactSound(float paramForce, Vector3 paramPosition)
	{
		if (SFXEnabled)
		{
			switch (TrackManager.instance.TrackType)
			{
				case Enums.TrackTypeCategorys.Asphalt:
					if (impactCone != null)
					{
						impactCone.SetParameter(paramForce);
						impactCone.Start();
					}
					break;
				case Enums.TrackTypeCategorys.Gravel:
					if (impactHaybale != null)
					{
						impactHaybale.SetParameter(paramForce);
						impactHaybale.Start();
					}
					break;
				case Enums.TrackTypeCategorys.Graveyard:
					if(coffinBreak != null)
					{
						coffinBreak.Start();
					}
					break;

				case Enums.TrackTypeCategorys.Winter:
					print("TÄHÄN OIKEA impact");
					if (impactCone != null)
					{
						impactCone.SetParameter(paramForce);
						impactCone.Start();
					}
					break;
			}

		}
	}

	public void PlayFenceImpactSound(float paramForce, Vector3 paramPosition)
	{
		if (SFXEnabled)
		{
			// Winter uses the snow bank sound with Start(false), so a hit while it is still
			// sounding does not restart it.
			if(TrackManager.instance.TrackType == Enums.TrackTypeCategorys.Winter && impactSnowbank != null)
			{
				impactSnowbank.SetParameter(paramForce);					
				impactSnowbank.Start(false);
			}
			else
			{
				if (impactFence != null)
				{
					impactFence.SetParameter(paramForce);
				}				
				impactFence.Start(false);

				// Graveyard fences layer their own sound on top of the regular fence impact, which
				// is started again with the same force.
				if(TrackManager.instance.TrackType == Enums.TrackTypeCategorys.Graveyard)
				{
					if (graveyardImpactFence != null)
					{
						graveyardImpactFence.SetParameter(paramForce);
						graveyardImpactFence.Start(false);

						if (impactFence != null)
						{
							impactFence.SetParameter(paramForce);
						}
						impactFence.Start(false);
					}
				}
			}			
		}
	}

	public void PlayLandingImpact(float value)
	{
		if (SFXEnabled)
		{
			// Landings at or below 0.15 stay silent.
			if (value > 0.15f)
			{
				PlayOneShot(LandingAsset);
			}
		}
	}

	public void PlayLapSound()
	{
		if (SFXEnabled)
		{
			PlayOneShot(LapAsset);
		}
	}

	public void PlayFanfareSound(Enums.GameModes type)
	{
		if (SFXEnabled)
		{
			// The snapshot starts for every game mode before the mode-specific fanfare.
			snapshotAmbience.Start();

			switch (type)
			{
				// Tour plays the full fanfare, Tutorial reuses the boss win sound, Boss adds
				// nothing here, and Time Trial and any other mode get the lesser fanfare.
				case Enums.GameModes.Tour:
					PlayOneShot(FanfareAsset);
					break;
				case Enums.GameModes.Tutorial:
					PlayBossBattleWin();
					break;
				case Enums.GameModes.Boss:
					break;
				case Enums.GameModes.TimeTrial:
				default:
					PlayOneShot(LameFanfareAsset);
					break;
			}
		}
	}


	/// <summary>
	/// On ground every surface loop is stopped first, then only the loop for the new surface and
	/// action is started; airborne stops all loops.
	/// </summary>
	void ToggleSurface(CarState state)
	{
		if (SFXEnabled)
		{
			if (state.SurfaceAction != Enums.SurfaceAction.Air)
			{
				StopAllSurfaces();

				switch (state.Surface)
				{
					case Enums.Surface.Asphalt:
						if (tyreDriftAsphalt != null)
						{
							if (state.SurfaceAction == Enums.SurfaceAction.Drift)
							{
								if (tyreDriftAsphalt.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
								{
									tyreDriftAsphalt.Start();
								}
							}
							else
							{
								tyreDriftAsphalt.Stop();
							}
						}
						break;
					case Enums.Surface.Gravel:
						if (tyreDriftGravel != null)
						{
							if (state.SurfaceAction == Enums.SurfaceAction.Drift)
							{
								if (tyreDriftGravel.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
								{
									tyreDriftGravel.Start();
								}
							}
							else if (state.SurfaceAction == Enums.SurfaceAction.Accelerate)
							{
								// On gravel only Drift and Accelerate change the drift loop; any
								// other action leaves it as StopAllSurfaces left it.
								if (tyreDriftGravel.GetPlaybackState() == PLAYBACK_STATE.PLAYING)
								{
									tyreDriftGravel.Stop();
								}
							}
						}

						break;
					case Enums.Surface.Snow:
						if (tyreDriftSnow != null)
						{
							if (state.SurfaceAction == Enums.SurfaceAction.Drift)
							{
								if (tyreDriftSnow.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
								{
									tyreDriftSnow.Start();
								}
							}
							else
							{
								tyreDriftSnow.Stop();
							}
						}
						break;
					// Sand and Grass share the off-road loop.
					case Enums.Surface.Sand:
						if (tyreOffroad != null)
						{
							tyreOffroad.Stop();

							if (tyreOffroad.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
							{
								tyreOffroad.Start();
							}
						}
						break;
					case Enums.Surface.Grass:
						if (tyreOffroad != null)
						{
							tyreOffroad.Stop();

							if (tyreOffroad.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
							{
								tyreOffroad.Start();
							}
						}
						break;
					case Enums.Surface.Trim:
						if (tyreTrim != null)
						{
							tyreTrim.Stop();

							if (tyreTrim.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
							{
								tyreTrim.Start();
							}
						}
						break;
					case Enums.Surface.SnowOffroad:
						if (tyreSnowOffroad != null)
						{
							tyreSnowOffroad.Stop();

							if (tyreSnowOffroad.GetPlaybackState() != PLAYBACK_STATE.PLAYING)
							{
								tyreSnowOffroad.Start();
							}
						}
						break;
				}
			}
			else
			{
				StopAllSurfaces();
			}
		}
		
	}

	/// <summary>
	/// Stops each non-null loop with fade-out, skipping any already STOPPED.
	/// </summary>
	void StopAllSurfaces()
	{
		for (int i = 0; i < surfaces.Length; i++)
		{
			if (surfaces[i] != null)
			{
				if(surfaces[i].GetPlaybackState() != PLAYBACK_STATE.STOPPED)
					surfaces[i].Stop();
			}
		}
	}

	void PlayOilSound()
	{
		if (SFXEnabled)
		{
			PlayOneShot(OilSlickAsset);
		}

	}

	public void PlayHitSound() // Collision with Racer
	{
		if (SFXEnabled)
		{
			PlayOneShot(HitSoundAsset);
		}
	}

	// Called by GameManager
	public void DisableFX(Enums.GameModes type)
	{
		// Halts the per-frame updates first so Update cannot restart surface loops after they are
		// stopped below.
		gameRunning = false;

		if(engine != null)
		{
			engine.Stop();
		}
		
		StopAllSurfaces();
		// tyreGravel is not in surfaces, so it needs its own stop.
		tyreGravel.Stop();
	}

	/// <summary>
	/// Surface loops are not restarted here; they come back when Update next sees a surface change.
	/// </summary>
	public void EnableFX()
	{
		gameRunning = true;

		if(engine != null)
		{
			engine.Start();
		}
		
	}

	public void PlayPersonalBestFX()
	{
		if (SFXEnabled)
		{
			if (PersonalBestDing != null)
			{
				PlayOneShot(PersonalBestDing);
			}
		}
	}

	public void PlayWorldRecordFX()
	{
		if (SFXEnabled)
		{
			if (WorldRecordDing != null)
			{
				PlayOneShot(WorldRecordDing);
			}
		}
	}

	public void PlayCurtainFX()
	{
		if (SFXEnabled)
		{
			PlayOneShot(CurtainDownAsset);
		}
	}

	/// <summary>
	/// paramCount must index a non-null entry of CountDownSounds; with three sounds, only 0, 1 and
	/// 2 play.
	/// </summary>
	public void PlayCountDown(int paramCount)
	{
		if (SFXEnabled && CountDownSounds.Length > paramCount && paramCount > -1 && CountDownSounds[paramCount] != null)
		{
			PlayOneShot(CountDownSounds[paramCount]);

			// The final count (index 0) also turns the ambience off.
			if (paramCount == 0)
			{
				ToggleAmbience(false);
			}
		}
	}

	/// <summary>
	/// Does nothing when SFX are disabled or the ambience was never created.
	/// </summary>
	private void ToggleAmbience(bool value)
	{
		if (SFXEnabled && ambience != null)
		{
			if (value)
			{
				ambience.Start();
				snapshotAmbience.Start();
			}
			else
			{
				// Graveyard ambience keeps playing after the countdown; only the snapshot stops
				// there.
				if (TrackManager.instance.TrackType != Enums.TrackTypeCategorys.Graveyard)
				{
					ambience.Stop();
				}
				
				snapshotAmbience.Stop();
			}
		}
	}

	public void PlayBossBattleIntro()
	{
		if (SFXEnabled)
		{
			if (bossBattleIntro != null)
			{
				bossBattleIntro.Start();
			}
			else
			{
				// Lazily creates the intro when it is requested before LoadSFX built it.
				bossBattleIntro = new BellariaSound(BossBattleIntro, string.Empty, false);
				if (bossBattleIntro != null)
				{
					bossBattleIntro.Start();
				}
			}
		}
	}

	public void PlayBossBattleWin()
	{
		if (SFXEnabled)
		{
			if (bossBattleWin != null)
			{
				bossBattleWin.Start();
			}
		}
	}

	public void PlayBossBattleLose()
	{
		if (SFXEnabled )
		{
			if (bossBattleLose!= null)
			{
				bossBattleLose.Start();
			}
		}
	}

	public void PlayWhooshSound()
	{
		if (SFXEnabled)
		{
			if (WhooshSoundAsset != null)
			{
				PlayOneShot(WhooshSoundAsset);
			}
		}
	}
	#endregion
	//-----------------------------------------------------
	#region EventManagement

	protected void SetEvents()
	{
		// Runs from Awake, so these singletons must already be resolvable at that point.
		PlayerControl.instance.OnCarLanded += PlayLandingImpact;
		PlayerControl.instance.OnBoost += PlayTurboSound;
		PlayerControl.instance.OnOilEntered += PlayOilSound;

		
		CarManager.instance.OnConeHit += PlayObstacleImpactSound;
		CarManager.instance.OnDestructableHit += PlayObstacleImpactSound;
		CarManager.instance.OnFenceHit += PlayFenceImpactSound;

		// Both handlers fire on race finish in this order, so the fanfare plays before DisableFX
		// stops the car sounds.
		GameManager.instance.OnRaceFinished += PlayFanfareSound;
		GameManager.instance.OnRaceFinished += DisableFX;
	}

	protected void ClearEvents()
	{
		// Each manager may already be gone at teardown, so every unsubscribe is guarded.
		if(PlayerControl.instance != null)
		{
			PlayerControl.instance.OnCarLanded -= PlayLandingImpact;
			PlayerControl.instance.OnBoost -= PlayTurboSound;
			PlayerControl.instance.OnOilEntered -= PlayOilSound;
		}

		if(CarManager.instance != null)
		{
			CarManager.instance.OnConeHit -= PlayObstacleImpactSound;
			CarManager.instance.OnFenceHit -= PlayFenceImpactSound;
			CarManager.instance.OnDestructableHit -= PlayObstacleImpactSound;
		}

		if (GameManager.instance != null)
		{
			GameManager.instance.OnRaceFinished -= PlayFanfareSound;
			GameManager.instance.OnRaceFinished -= DisableFX;
		}

	}
	#endregion
}
