// Stand-in for the Unity engine, not Unity's code: placeholders for sound, animation, particles and
// renderers. They keep state only; nothing is played or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public float lastOneShotVolume { get; private set; }

        public void Play() => (isPlaying, isPaused) = (true, false);
        public void Stop() => (isPlaying, isPaused) = (false, false);

        public void Pause()
        {
            if (isPlaying)
                (isPlaying, isPaused) = (false, true);
        }

        public void UnPause()
        {
            if (isPaused)
                (isPlaying, isPaused) = (true, false);
        }

        public void PlayOneShot(AudioClip c, float volumeScale = 1f) => (lastOneShot, lastOneShotVolume) = (c, volumeScale);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        public float speed = 1f;
        public string currentState { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = (int)2166136261;
                foreach (var ch in name)
                    h = (h ^ ch) * 16777619;
                return h;
            }
        }

        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void Play(string stateName) => currentState = stateName;
        /// <summary>
        /// Sets the state at once and ignores the duration and layer, unlike Unity, which blends
        /// into the state over the transition.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => currentState = stateName;
        /// <summary>
        /// An empty body that steps no state machine, unlike Unity's Animator.Update, which
        /// evaluates the animator for the given time.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class ParticleSystem : Component
    {
        private float _startSizeMultiplier = 1f;
        public int emitted { get; private set; }

        public void Emit(int count) => emitted += count;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public float startSizeMultiplier
            {
                get => _system._startSizeMultiplier;
                set => _system._startSizeMultiplier = value;
            }
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material _material;

        /// <summary>The renderer's own copy, made at first use.</summary>
        public Material material => _material ??= sharedMaterial ? new Material(sharedMaterial) : new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
