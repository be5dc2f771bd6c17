// Stand-in for Unity's AudioSource and AudioClip: no sound is made; a source keeps the volume, 3D
// distances and clip set, and plays for the clip's length of game time (or until stopped, looping).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }

        public int frequency { get; private set; }

        public int channels { get; private set; }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A clip of the given samples; the stand-in keeps no sound data.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_MaxDistance = 500f;
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        float _startedAt = -1f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp(value, 0f, 1f); }

        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }

        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        /// <summary>Playing from Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying => _startedAt >= 0f && m_Clip != null && (m_Loop || Time.time - _startedAt < m_Clip.length);

        /// <summary>Seconds into the clip.</summary>
        public float time => isPlaying ? (Time.time - _startedAt) % Mathf.Max(m_Clip.length, 1e-3f) : 0f;

        public void Play() => _startedAt = Time.time;

        public void Stop() => _startedAt = -1f;
    }
}
