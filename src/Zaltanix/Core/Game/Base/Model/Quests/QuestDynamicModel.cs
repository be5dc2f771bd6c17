using System;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest of the player: its template, when it started, the count each goal started from, and
    /// whether it is completed and claimed; a change of either flag is told to its subscribers.
    /// </summary>
    public class QuestDynamicModel
    {
        private readonly List<Action<bool>> _completionSubscribers = new List<Action<bool>>();
        private readonly List<Action<bool>> _claimedSubscribers = new List<Action<bool>>();
        private bool _isCompleted;
        private bool _isClaimed;

        public string id;
        public string template_id;
        public int start_time;
        public int[] goal_start_amount = new int[0];

        public bool is_completed
        {
            get => _isCompleted;
            set => Change(ref _isCompleted, value, _completionSubscribers);
        }

        public bool is_claimed
        {
            get => _isClaimed;
            set => Change(ref _isClaimed, value, _claimedSubscribers);
        }

        /// <summary>Calls back with the new value each time the quest's completion changes, until the handle is disposed.</summary>
        public IDisposable SubscribeToCompletion(Action<bool> callback) => Subscribe(_completionSubscribers, callback);

        public IDisposable SubscribeToClaimed(Action<bool> callback) => Subscribe(_claimedSubscribers, callback);

        private static IDisposable Subscribe(List<Action<bool>> subscribers, Action<bool> callback)
        {
            subscribers.Add(callback);
            return new Subscription(() => subscribers.Remove(callback));
        }

        private static void Change(ref bool field, bool value, List<Action<bool>> subscribers)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            foreach (Action<bool> subscriber in subscribers.ToArray())
            {
                subscriber(value);
            }
        }

        private sealed class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }
}
