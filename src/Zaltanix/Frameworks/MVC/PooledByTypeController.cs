using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>Hands out views by a key, such as the model's kind, each key from the pool set for it.</summary>
    public class PooledByTypeController : MonoBehaviour
    {
        [Serializable]
        public class Pool
        {
            public string key;
            public GenericPooledController controller;
        }

        [SerializeField] private List<Pool> _pools = new List<Pool>();

        private readonly Dictionary<string, GenericPooledController> _byKey = new Dictionary<string, GenericPooledController>();

        public void Initialize()
        {
            _byKey.Clear();
            foreach (Pool pool in _pools)
            {
                _byKey[pool.key] = pool.controller;
            }
        }

        /// <summary>A view of the key's pool showing the model; an unknown key throws.</summary>
        public IUpdatableView Show(string key, IModel model)
        {
            return FindPool(key).Show(model);
        }

        /// <summary>The pool set for a key; an unknown key throws.</summary>
        public GenericPooledController FindPool(string key)
        {
            if (!_byKey.TryGetValue(key, out GenericPooledController controller))
            {
                throw new KeyNotFoundException("PooledByTypeController " + name + " has no pool for " + key);
            }
            return controller;
        }

        public void FreeView(string key, IUpdatableView view)
        {
            if (_byKey.TryGetValue(key, out GenericPooledController controller))
            {
                controller.FreeView(view);
            }
        }

        public void FreeAll()
        {
            foreach (GenericPooledController controller in _byKey.Values)
            {
                controller.FreeAll();
            }
        }
    }
}
