using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inbox;
using Zaltanix.Core.Game.Base.Model.Inbox;

namespace Zaltanix.Core.Game.Base.Systems
{
    /// <summary>
    /// The player's inbox, as the server sends it with the player's data. Claiming a message has the
    /// server give its loot and remove it.
    /// </summary>
    public class CoreInBoxSystem
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private CallFactory _callFactory;

        public int GetMessageCount()
        {
            return _gameDynamicModel.InBox.Count();
        }

        public List<string> GetMessagesIds()
        {
            return _gameDynamicModel.InBox.ToList();
        }

        /// <summary>The messages' ids, the one that expires first first.</summary>
        public List<string> GetSortedMessagesIds()
        {
            return _gameDynamicModel.InBox.OrderBy(id => _gameDynamicModel.GetInBoxMessage(id).expiration).ThenBy(id => id, StringComparer.Ordinal).ToList();
        }

        /// <summary>The message, or null when the inbox holds none with the id.</summary>
        public Message GetMessage(string id)
        {
            InBoxModel data = _gameDynamicModel.GetInBoxMessage(id);
            return data == null ? null : new Message(data);
        }

        public void Claim(string id, Action<CallInBoxClaim> success, Action<CallInBoxClaim> failure)
        {
            CallInBoxClaim call = _callFactory.Create<CallInBoxClaim>();
            call.message = id;
            call.Call(reply => success?.Invoke(call), reply => failure?.Invoke(call));
        }
    }
}
