/*
 * Keeps objects by id and queues the ones that need a second pass, so their references are
 * resolved once everything they name is registered. Callers register a batch, then call
 * ResolvePending, or call ResolveAllReferences to redo every entry.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// The base of the warehouses: the objects by id, and the ones whose references are still to be
    /// resolved.
    /// </summary>
    public class Warehouse<T> : IWarehouse<T>
    {
        private readonly Dictionary<string, T> _entries = new Dictionary<string, T>();
        private readonly List<IResolvable> _pending = new List<IResolvable>();

        public virtual void Register(string id, T value)
        {
            // Re-registering an id first drops the old object and its place in the queue, so a
            // replaced object is never resolved.
            Unregister(id);
            _entries[id] = value;
            if (value is IResolvable resolvable)
            {
                _pending.Add(resolvable);
            }
        }

        public void RegisterAndResolve(string id, T value)
        {
            Register(id, value);
            ResolvePending();
        }

        public T Find(string id)
        {
            return _entries.GetValueOrDefault(id);
        }

        public void Unregister(string id)
        {
            if (_entries.TryGetValue(id, out T value))
            {
                _entries.Remove(id);
                _pending.Remove(value as IResolvable);
            }
        }

        public void Clear()
        {
            _entries.Clear();
            _pending.Clear();
        }

        public void ResolvePending()
        {
            // The queue is copied and emptied first, so objects registered while resolving are
            // queued for the next call instead of changing the list being walked.
            List<IResolvable> pending = new List<IResolvable>(_pending);
            _pending.Clear();
            foreach (IResolvable resolvable in pending)
            {
                resolvable.ResolveReferences();
            }
        }

        public void ResolveAllReferences()
        {
            _pending.Clear();
            // Resolves every entry, queued or not, so the queue is emptied. Copying the values
            // lets resolving register new entries.
            foreach (T value in new List<T>(_entries.Values))
            {
                (value as IResolvable)?.ResolveReferences();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _entries.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
