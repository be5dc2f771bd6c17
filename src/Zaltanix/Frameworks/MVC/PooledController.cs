using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// Hands out views of a prefab for models of one type, from a pool it fills on Initialize; a
    /// freed view is cleaned and kept for the next model.
    /// </summary>
    public class PooledController<M, V> : MonoBehaviour where M : IModel where V : View<M>
    {
        [SerializeField] private V _prefab = null;
        [SerializeField] private int _initialSize = 0;

        [Inject] private DiContainer _container;

        private ViewPool<V> _pool;

        public void Initialize()
        {
            Pool.Fill(_initialSize);
        }

        public V Show(M model)
        {
            return Pool.Take(model);
        }

        public void FreeView(V view)
        {
            Pool.Free(view);
        }

        public void FreeAll()
        {
            Pool.FreeAll();
        }

        private ViewPool<V> Pool => _pool ?? (_pool = new ViewPool<V>(_container, _prefab.gameObject, transform));
    }
}
