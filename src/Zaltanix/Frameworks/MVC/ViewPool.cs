using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// The views of one prefab that a pooled controller hands out: each is made through the
    /// container (so that its [Inject] members are filled) under the controller, shown when taken
    /// and hidden under the controller again when freed.
    /// </summary>
    internal sealed class ViewPool<V> where V : class, IUpdatableView
    {
        private readonly List<V> _free = new List<V>();
        private readonly List<V> _used = new List<V>();
        private readonly DiContainer _container;
        private readonly GameObject _prefab;
        private readonly Transform _home;

        public ViewPool(DiContainer container, GameObject prefab, Transform home)
        {
            _container = container;
            _prefab = prefab;
            _home = home;
        }

        public IEnumerable<V> Used => _used;

        /// <summary>Makes views ahead, up to the given count of views held.</summary>
        public void Fill(int count)
        {
            while (_free.Count + _used.Count < count)
            {
                V view = Make();
                view.GameObject.SetActive(false);
                _free.Add(view);
            }
        }

        public V Take(IModel model)
        {
            V view;
            if (_free.Count > 0)
            {
                view = _free[_free.Count - 1];
                _free.RemoveAt(_free.Count - 1);
            }
            else
            {
                view = Make();
            }
            _used.Add(view);
            view.GameObject.SetActive(true);
            view.UpdateView(model);
            return view;
        }

        /// <summary>Cleans a view in use and puts it back; a view not in use is left alone.</summary>
        public bool Free(V view)
        {
            if (view == null || !_used.Remove(view))
            {
                return false;
            }
            view.Clean();
            view.GameObject.transform.SetParent(_home);
            view.GameObject.SetActive(false);
            _free.Add(view);
            return true;
        }

        public void FreeAll()
        {
            foreach (V view in _used.ToArray())
            {
                Free(view);
            }
        }

        private V Make()
        {
            GameObject made = _container.InstantiatePrefab(_prefab, _home);
            return made.GetComponent<V>();
        }
    }
}
