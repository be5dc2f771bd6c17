/*
 * Pools GameObjects by name: _free holds stacks of inactive instances, and _names records each
 * instance this pool made. Get reuses a free instance or creates one under the pool's transform
 * from a listed prefab, falling back to Resources. unloadObject, optionally after a delay, pushes
 * the instance back or destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using zaltanix.injection;

namespace zaltanix
{
    /// <summary>
    /// Objects made from prefabs by name and kept for reuse: getObject gives a free one (made and
    /// injected the first time), unloadObject takes it back, or destroys it.
    /// </summary>
    public abstract class ObjectPool : MonoBehaviour
    {
        public List<GameObject> prefabs = new List<GameObject>();

        private readonly Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
        private readonly Dictionary<GameObject, string> _names = new Dictionary<GameObject, string>();

        protected GameObject Get(string name, bool show)
        {
            GameObject pooled = null;
            if (_free.TryGetValue(name, out Stack<GameObject> free))
            {
                // Pops past entries that equal null, as Unity's destroyed objects do, so an
                // instance destroyed elsewhere is skipped instead of returned.
                while (free.Count > 0 && pooled == null)
                {
                    pooled = free.Pop();
                }
            }
            if (pooled == null)
            {
                // A listed prefab wins over a Resources asset of the same name.
                GameObject prefab = prefabs.Find(p => p.name == name) ?? Resources.Load<GameObject>(name);
                pooled = Instantiate(prefab, transform);
                // Renaming drops Unity's clone suffix, so the instance carries its pool name.
                pooled.name = name;
                _names[pooled] = name;
                InjectionSystem.Zenject?.InjectGameObject(pooled);
            }
            pooled.SetActive(show);
            return pooled;
        }

        public void unloadObject(GameObject pooled, bool destroy = false, float timer = 0f)
        {
            if (timer > 0f)
            {
                StartCoroutine(UnloadLater(pooled, destroy, timer));
                return;
            }
            // An object this pool did not make, not found in _names, is destroyed and never
            // pooled.
            if (destroy || !_names.TryGetValue(pooled, out string name))
            {
                _names.Remove(pooled);
                Destroy(pooled);
                return;
            }
            pooled.SetActive(false);
            if (!_free.TryGetValue(name, out Stack<GameObject> free))
            {
                _free[name] = free = new Stack<GameObject>();
            }
            free.Push(pooled);
        }

        private IEnumerator UnloadLater(GameObject pooled, bool destroy, float timer)
        {
            yield return new WaitForSeconds(timer);
            // Called without a timer, so the delayed unload happens at once.
            unloadObject(pooled, destroy);
        }
    }
}
