using System.Collections.Generic;
using Bellaria.FMOD;
using FMOD.Studio;
using UnityEngine;

/// <summary>
/// Base of the scene's sound manager (menu or race): the sound and music settings, the music
/// instance, one-shot effects, and the BellariaSounds that register themselves, which it pauses
/// and releases.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static SoundManager _instance;
	/// <summary>
	/// The manager of the loaded scene.
	/// </summary>
	public static SoundManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SoundManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Read from the saved settings ("TRUE"/"FALSE", TRUE when unset) when a manager starts.
	/// </summary>
	public static bool SFXEnabled { get; set; }

	private static bool musicEnabled;
	/// <summary>
	/// Starts or stops the current music at once.
	/// </summary>
	public static bool MusicEnabled
	{
		get { return musicEnabled; }
		set
		{
			musicEnabled = value;
			if (currentMusic != null)
			{
				if (value)
				{
					currentMusic.start();
				}
				else
				{
					currentMusic.stop(STOP_MODE.ALLOWFADEOUT);
				}
			}
		}
	}

	public static EventInstance currentMusic;

	public FMODAsset MusicAsset;
	public FMODAsset CashRegisterAsset;

	private readonly List<BellariaSound> sounds = new List<BellariaSound>();

	protected void Awake()
	{
		_instance = this;
	}

	protected void Start()
	{
		SFXEnabled = PlayerPrefs.GetString(Constants.SFX_ENABLED, "TRUE") == "TRUE";
		musicEnabled = PlayerPrefs.GetString(Constants.MUSIC_ENABLED, "TRUE") == "TRUE";
	}

	protected virtual void OnDisable()
	{
		foreach (BellariaSound sound in sounds)
		{
			sound.StopAndRelease(false);
		}
		sounds.Clear();
		StopMusic();
	}

	/// <summary>
	/// Replaces the current music with MusicAsset, playing if music is enabled.
	/// </summary>
	protected void LoadMusic()
	{
		StopMusic();
		currentMusic = FMOD_StudioSystem.instance.GetEvent(MusicAsset.path);
		if (MusicEnabled)
		{
			currentMusic.start();
		}
	}

	protected void PlayOneShot(FMODAsset asset)
	{
		FMOD_StudioSystem.instance.PlayOneShot(asset.path, Vector3.zero);
	}

	public void AddSound(BellariaSound sound)
	{
		sounds.Add(sound);
	}

	public void TogglePause(bool paused)
	{
		if (currentMusic != null)
		{
			currentMusic.setPaused(paused);
		}
		foreach (BellariaSound sound in sounds)
		{
			sound.Pause(paused);
		}
	}

	public void PlayCashRegister()
	{
		if (SFXEnabled)
		{
			PlayOneShot(CashRegisterAsset);
		}
	}

	private static void StopMusic()
	{
		if (currentMusic != null)
		{
			currentMusic.stop(STOP_MODE.IMMEDIATE);
			currentMusic.release();
			currentMusic = null;
		}
	}
}
