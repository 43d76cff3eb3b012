// Stand-in for FMOD Studio 1.x (FMOD.Studio event and parameter handles) and its legacy Unity integration
// (FMODAsset, FMOD_StudioSystem): there is no sound device; an event keeps its playback state, volume, pause and
// parameter values as the callers set and read them.
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public class ParameterInstance
    {
        float value;

        public RESULT setValue(float value) { this.value = value; return RESULT.OK; }
        public RESULT getValue(out float value) { value = this.value; return RESULT.OK; }
    }

    // A started event plays until it is stopped: the stand-in has no sounds whose length could end it.
    public class EventInstance
    {
        readonly System.Collections.Generic.Dictionary<string, ParameterInstance> parameters = new System.Collections.Generic.Dictionary<string, ParameterInstance>();
        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        bool released, paused;
        float volume = 1f;

        RESULT Set(System.Action change)
        {
            if (released) return RESULT.ERR_INVALID_HANDLE;
            change();
            return RESULT.OK;
        }

        public RESULT start() { return Set(() => state = PLAYBACK_STATE.PLAYING); }
        public RESULT stop(STOP_MODE mode) { return Set(() => state = PLAYBACK_STATE.STOPPED); }
        public RESULT release() { state = PLAYBACK_STATE.STOPPED; released = true; return RESULT.OK; }
        public RESULT setVolume(float volume) { return Set(() => this.volume = volume); }
        public RESULT setPaused(bool paused) { return Set(() => this.paused = paused); }
        public RESULT getPlaybackState(out PLAYBACK_STATE state) { state = this.state; return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = null;
            if (released) return RESULT.ERR_INVALID_HANDLE;
            if (!parameters.TryGetValue(name, out instance)) parameters[name] = instance = new ParameterInstance();
            return RESULT.OK;
        }
    }
}

// The legacy integration's asset naming one FMOD event by its path.
public class FMODAsset : ScriptableObject
{
    public string path = "";
}

// The legacy integration's system object: created on first use and kept across scenes.
public class FMOD_StudioSystem : MonoBehaviour
{
    static FMOD_StudioSystem system;

    public static FMOD_StudioSystem instance
    {
        get
        {
            if (system == null)
            {
                GameObject go = new GameObject("FMOD_StudioSystem");
                DontDestroyOnLoad(go);
                system = go.AddComponent<FMOD_StudioSystem>();
            }
            return system;
        }
    }

    public FMOD.Studio.EventInstance GetEvent(string path) { return new FMOD.Studio.EventInstance(); }

    // A one-shot starts and is released at once, so nothing can hold or stop it.
    public void PlayOneShot(string path, Vector3 position)
    {
        FMOD.Studio.EventInstance oneShot = GetEvent(path);
        oneShot.start();
        oneShot.release();
    }
}
