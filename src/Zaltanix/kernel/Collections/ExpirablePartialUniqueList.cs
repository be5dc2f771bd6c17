using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils;

namespace Zaltanix.Kernel.Collections
{
    /// <summary>
    /// A list of unique elements that each hold data known only in part until it is updated, and
    /// that go stale: an element added is partial, SetAsUpdated makes it complete, and an element
    /// expires once the window (in seconds) has passed since it was added or last updated. Asking
    /// about an element the list does not hold throws.
    /// </summary>
    public class ExpirablePartialUniqueList<T>
    {
        private sealed class Entry
        {
            public double updatedAt;
            public bool isComplete;
        }

        private readonly Dictionary<T, Entry> _entries = new Dictionary<T, Entry>();
        private readonly ITimeProvider _timeProvider;
        private readonly double _expirationSeconds;

        public ExpirablePartialUniqueList(ITimeProvider timeProvider, double expirationSeconds)
        {
            _timeProvider = timeProvider;
            _expirationSeconds = expirationSeconds;
        }

        public int Count => _entries.Count;

        /// <summary>Adds a partial element, fresh from now; an element already held throws.</summary>
        public void Add(T element)
        {
            if (_entries.ContainsKey(element))
            {
                throw new ArgumentException("The list already holds " + element);
            }
            _entries[element] = new Entry { updatedAt = Now(), isComplete = false };
        }

        public bool Remove(T element) => _entries.Remove(element);

        public bool IsComplete(T element) => Get(element).isComplete;

        /// <summary>Whether the whole window has passed since the element was added or last updated.</summary>
        public bool IsExpired(T element) => Elapsed(Get(element)) >= _expirationSeconds;

        /// <summary>Seconds left until the element expires; 0 or less once it has.</summary>
        public float CalculateTimeToExpire(T element) => (float)(_expirationSeconds - Elapsed(Get(element)));

        /// <summary>The element's data is whole and fresh from now.</summary>
        public void SetAsUpdated(T element)
        {
            Entry entry = Get(element);
            entry.isComplete = true;
            entry.updatedAt = Now();
        }

        private Entry Get(T element)
        {
            if (!_entries.TryGetValue(element, out Entry entry))
            {
                throw new KeyNotFoundException("The list does not hold " + element);
            }
            return entry;
        }

        /// <summary>To the millisecond, so that the rounding of a clock kept in floats does not move an expiry by a frame.</summary>
        private double Elapsed(Entry entry) => Math.Round(Now() - entry.updatedAt, 3);

        private double Now() => _timeProvider.GetTime();
    }
}
