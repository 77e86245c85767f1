// Stand-in for UnityEngine: Animator, Animation, ParticleSystem and AudioSource keeping their play state; no sound or motion.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal string state;
        public float speed { get; set; } = 1f;
        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Animation : MonoBehaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        double end = double.NegativeInfinity;

        void OnEnable() { if (playAutomatically) Play(); }
        public bool Play() { end = Time.timeD + (clip ? clip.length : 0f); return clip; }
        public bool isPlaying => isActiveAndEnabled && Time.timeD < end;
    }

    public sealed class ParticleSystem : Component
    {
        double start = double.NegativeInfinity;
        public float duration { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public bool isPlaying => gameObject.activeInHierarchy && Time.timeD < start + duration;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (!withChildren) { start = Time.timeD; return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.start = Time.timeD;
        }
    }

    public sealed class AudioClip : Object
    {
        float seconds;
        /// <summary>
        /// Nothing sets seconds, so every clip's length is 0 and AudioSource.isPlaying is false
        /// right after Play; in Unity length is the clip's real duration.
        /// </summary>
        public float length => seconds;
    }

    public sealed class AudioSource : Behaviour
    {
        double started = double.NaN;
        float offset;
        bool seek;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        float position => offset + (float)(Time.unscaledD - started) * pitch;
        public bool isPlaying => !double.IsNaN(started) && clip && position < clip.length;
        public float time
        {
            get => double.IsNaN(started) ? offset : isPlaying ? position : 0f;
            set { offset = value; seek = true; if (!double.IsNaN(started)) started = Time.unscaledD; }
        }

        public void Play()
        {
            if (!seek) offset = 0f;
            seek = false;
            started = Time.unscaledD;
        }
    }
}
