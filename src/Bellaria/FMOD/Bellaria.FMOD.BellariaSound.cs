/*
 * Wraps one FMOD Studio event instance, fetched by asset path from FMOD_StudioSystem, and exposes
 * start, stop, pause, volume and parameter control over it. Every constructor funnels into Init,
 * which caches the named parameter handles in the order given, optionally starts the event, and
 * registers the wrapper with the first SoundManager found in the scene. Parameter access is
 * positional: the single-value overloads always write slot 0, while the named overloads search the
 * cached name array for the matching slot.
 */
namespace Bellaria.FMOD
{
	using UnityEngine;
	using global::FMOD.Studio;

	public class BellariaSound
	{
		#region Ctor
		public BellariaSound(FMODAsset asset)
		{
			Init(asset.path, null, false);
		}
		public BellariaSound(string assetPath)
		{
			Init(assetPath, null, false);
		}
		/// <summary>
		/// Uses only first parameter.
		/// </summary>
		public BellariaSound(FMODAsset asset, string parameter)
		{
			Init(asset.path, new string[] { parameter }, false);
		}
		/// <summary>
		/// Uses only first parameter.
		/// </summary>
		public BellariaSound(FMODAsset asset, string parameter, bool startImmediatly)
		{
			Init(asset.path, new string[] { parameter }, startImmediatly);
		}
		/// <summary>
		/// Supports multi parameters.
		/// </summary>
		public BellariaSound(FMODAsset asset, bool startImmediatly, params string[] parameters)
		{
			Init(asset.path, parameters, startImmediatly);
		}
		#endregion
		#region Variables

		// Core vars
		private string _assetPath { get; set; }
		/// <summary>
		/// Created once in Init and reused for every Start and Stop; after StopAndRelease it must
		/// not be used again.
		/// </summary>
		private global::FMOD.Studio.EventInstance _sound { get; set; }
		private string[] _parameterNames { get; set; }
		/// <summary>
		/// Same length and order as _parameterNames, so slot i holds the handle for name i; both
		/// stay null when no names were passed.
		/// </summary>
		private global::FMOD.Studio.ParameterInstance[] _parameters { get; set; }

		private SoundManager _soundManager { get; set; }

		private float Value { get; set; }
		public bool IsUpdated { get; set; }

		#endregion

		/// <summary>
		/// Sounds built without parameter names leave both parameter arrays null, so SetParameter,
		/// GetParameterValue and Start(float) need a constructor that takes names.
		/// </summary>
		private void Init(string assetPath, string[] parameters, bool startImmediatly)
		{
			_assetPath = assetPath;
			_sound = FMOD_StudioSystem.instance.GetEvent(assetPath);

			if (parameters != null)
			{
				_parameters = new global::FMOD.Studio.ParameterInstance[parameters.Length];
				_parameterNames = new string[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					_parameterNames[i] = parameters[i];
					global::FMOD.Studio.ParameterInstance temp;

					// Each handle is looked up once here so later value changes skip a name lookup
					// on the event.
					_sound.getParameter(parameters[i], out temp);

					_parameters[i] = temp;
				}
			}

			if (startImmediatly)
			{
				_sound.start();
			}

			// Runs after any immediate start, so registration happens whether or not the event is
			// already playing.
			UpdateManager();
		}

		/// <summary>
		/// forcePlay true calls start whatever the current state; false starts only from STOPPED,
		/// so a STARTING, PLAYING or STOPPING instance is left alone.
		/// </summary>
		public void Start(bool forcePlay = true)
		{
			PLAYBACK_STATE state;
			_sound.getPlaybackState(out state);

			// If forcePlay = true > play anyway, else check current state and do not re-play, if already playing
			if (forcePlay)
			{

				_sound.start();

			}
			else
			{
				if (state == PLAYBACK_STATE.STOPPED)
				{

					_sound.start();
				}
			}
		}

		/// <summary>
		/// Writes the value into slot 0 before starting, so the event begins with that value
		/// already applied.
		/// </summary>
		public void Start(float parameterValue, bool forcePlay = true)
		{
			_parameters[0].setValue(parameterValue);
			Start(forcePlay);
		}

		/// <summary>
		/// index counts the names passed before the first match; for names {"rpm", "speed"} asking
		/// for "speed" stops with index 1.
		/// </summary>
		public float GetParameterValue(string parameterName)
		{
			int index = 0;
			for (int i = 0; i < _parameterNames.Length; i++)
			{
				if (parameterName == _parameterNames[i])
				{
					break;
				}
				index++;
			}

			float value;
			_parameters[index].getValue(out value);
			return value;
		}

		public void SetParameter(float value)
		{
			_parameters[0].setValue(value);
		}

		public void SetParameter(float value, string parameterName)
		{
			int index = 0;
			for (int i = 0; i < _parameterNames.Length; i++)
			{
				if (parameterName == _parameterNames[i])
				{
					break;
				}
				index++;
			}
			_parameters[index].setValue(value);
		}

		public void SetVolume(float value)
		{
			_sound.setVolume(value);
		}

		/// <summary>
		/// Releases the instance right after the stop request, so a fade-out stop still plays out
		/// while the wrapper is finished with it.
		/// </summary>
		public void StopAndRelease(bool allowFadeout = true)
		{
			Stop(allowFadeout);
			_sound.release();
		}

		public void Pause(bool value)
		{
			_sound.setPaused(value);
		}

		public void Stop(bool allowFadeout = true)
		{
			if (_sound != null)
			{
				global::FMOD.Studio.STOP_MODE FMODstopMode = (allowFadeout) ? global::FMOD.Studio.STOP_MODE.ALLOWFADEOUT : global::FMOD.Studio.STOP_MODE.IMMEDIATE;
				_sound.stop(FMODstopMode);
			}
		}

		public global::FMOD.Studio.PLAYBACK_STATE GetPlaybackState()
		{
			PLAYBACK_STATE state;
			_sound.getPlaybackState(out state);
			return state;
		}

		public global::FMOD.Studio.EventInstance GetEventInstance()
		{
			return _sound;
		}

		/// <summary>
		/// Fires a separate instance of the same event at the world origin, independent of _sound
		/// and its parameter values.
		/// </summary>
		public void PlayOneShot()
		{
			FMOD_StudioSystem.instance.PlayOneShot(_assetPath, Vector3.zero);
		}

		void PlaySound(global::FMOD.Studio.EventInstance sound)
		{
			sound.start();
		}

		// Singleton out of question, because this class is a separate class
		void UpdateManager()
		{
			// _soundManager belongs to this wrapper and starts null, so each new sound searches
			// the scene once; with no SoundManager present the sound simply stays unregistered.
			if (_soundManager == null)
			{
				_soundManager = GameObject.FindObjectOfType<SoundManager>();
			}

			if (_soundManager != null)
			{
				_soundManager.AddSound(this);
			}
		}
	}
}
