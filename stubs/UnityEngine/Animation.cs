// Stands in for the Unity engine's Animator, ParticleSystem and AnimationCurve: plain holders of what is set and read;
// nothing is animated or emitted.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [System.NonSerialized] int firstFrame = -1;
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        readonly HashSet<string> triggers = new HashSet<string>();

        // True once the animator has been active for a frame, as the engine initialises it on its first update.
        public bool isInitialized
        {
            get
            {
                if (gameObject == null || !gameObject.activeInHierarchy) return false;
                if (firstFrame < 0) firstFrame = Engine.frameCount;
                return Engine.frameCount > firstFrame;
            }
        }

        public void Play(string stateName) { Play(stateName, -1); }
        public void Play(string stateName, int layer) { states[layer < 0 ? 0 : layer] = stateName; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void Rebind() { states.Clear(); triggers.Clear(); }
    }

    public class StateMachineBehaviour : ScriptableObject { }

    public class ScriptableObject : Object { }

    // Serialized by the engine: a curve field of a script is never null.
    [System.Serializable]
    public class AnimationCurve
    {
        // The keys are scene data, not in the code: an unset curve evaluates to 0.
        public float Evaluate(float time) { return 0f; }
    }

    public class ParticleSystem : Component
    {
        MinMaxCurve rate = new MinMaxCurve(10f), frames = new MinMaxCurve(0f, 1f);
        int row;

        public float duration { get; set; } = 5f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public MainModule main { get { return new MainModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        // The modules are handles onto the system, as in the engine: writing through a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.rate; } set { system.rate = value; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { system.duration = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem system;
            internal TextureSheetAnimationModule(ParticleSystem system) { this.system = system; }
            public int rowIndex { get { return system.row; } set { system.row = value; } }
            public MinMaxCurve frameOverTime { get { return system.frames; } set { system.frames = value; } }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
