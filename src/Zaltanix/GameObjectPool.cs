using UnityEngine;

namespace zaltanix
{
    /// <summary>The pool of the world's objects (birds, effects, arrows).</summary>
    public class GameObjectPool : ObjectPool
    {
        public static GameObjectPool instance { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        public GameObject getObject(string name, bool dontShow = false)
        {
            return Get(name, !dontShow);
        }
    }
}
