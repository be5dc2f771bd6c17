/*
 * Reads and changes the local user's resource amounts through the injected UserModel. It also
 * tracks every local subscription it creates, so they can all be disposed together.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The local user's nick and resources. Local subscriptions are told the amount a resource
    /// has when they subscribe, and each new amount after that (as UniRx's are).
    /// </summary>
    public class UserController
    {
        [Inject(Id = "localplayer")] private UserModel _model;
        [Inject(Id = "localUserView")] private UserView _view;

        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        public UserView View => _view;

        public void Show(UserModel model)
        {
            _view.Show(model);
        }

        public string GetNick()
        {
            return _model.nick;
        }

        public int GetResourceAmount(string id)
        {
            // GetResource creates a missing resource at 0, so an unknown id reads as 0 and is
            // added to the model.
            return _model.GetResource(id).Value;
        }

        public void AddResourceAmount(string id, int amount)
        {
            // Setting Value notifies that resource's subscribers with the new total.
            _model.GetResource(id).Value += amount;
        }

        public IDisposable SubscribeLocal(string id, Action<int> callback)
        {
            IDisposable subscription = _model.GetResource(id).Subscribe(callback);
            _subscriptions.Add(subscription);
            return subscription;
        }

        public void UnSubscribeLocal(IDisposable subscription)
        {
            subscription.Dispose();
            // Removing the subscription here keeps UnSubscribeLocalAll from disposing it a second
            // time.
            _subscriptions.Remove(subscription);
        }

        public void UnSubscribeLocalAll()
        {
            foreach (IDisposable subscription in _subscriptions)
            {
                subscription.Dispose();
            }
            // Clearing after the loop, not during it, avoids changing the list while it is being
            // enumerated.
            _subscriptions.Clear();
        }
    }
}
