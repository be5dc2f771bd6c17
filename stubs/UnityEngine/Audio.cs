// Stand-in for Unity's AudioSource: no sound is made; it keeps the volume and 3D distances set.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_MaxDistance = 500f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp(value, 0f, 1f); }

        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }

        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
    }
}
