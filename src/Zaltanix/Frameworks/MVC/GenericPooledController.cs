using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// Hands out views of a prefab whose view takes any model, from a pool it fills on Initialize;
    /// the pools by type are made of these.
    /// </summary>
    public class GenericPooledController : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab = null;
        [SerializeField] private int _initialSize = 0;

        [Inject] private DiContainer _container;

        private ViewPool<IUpdatableView> _pool;

        public void Initialize()
        {
            Pool.Fill(_initialSize);
        }

        public IUpdatableView Show(IModel model)
        {
            return Pool.Take(model);
        }

        public void FreeView(IUpdatableView view)
        {
            Pool.Free(view);
        }

        public void FreeAll()
        {
            Pool.FreeAll();
        }

        private ViewPool<IUpdatableView> Pool => _pool ?? (_pool = new ViewPool<IUpdatableView>(_container, _prefab, transform));
    }
}
