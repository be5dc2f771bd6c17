using UnityEngine;

namespace zaltanix.component
{
    /// <summary>A pooled particle effect, which can follow a transform.</summary>
    public class PooledParticle : MonoBehaviour
    {
        public ParticleSystem effect;

        public void SetParentTransform(Transform parent)
        {
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
        }
    }
}
