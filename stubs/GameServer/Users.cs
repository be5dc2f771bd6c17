// Stand-in for the game server's users (not the real one): each player's account, resources and
// data, kept in memory (and in the server's state file, when it has one).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed class User
    {
        public string id, nick, session, device, country, language, token;

        /// <summary>The idle game's save as the client sent it, when it was kept, and the linked social account.</summary>
        public string save, socialId;
        public int savedTime, videoRewardTime, videoRewardSteps, pendingDroneGems;
        public readonly Dictionary<string, int> resources = new Dictionary<string, int>();
        public readonly HashSet<string> grantedTids = new HashSet<string>();

        /// <summary>The player's data, in the form of the client's dynamic model.</summary>
        public JObject data;

        public JObject Json() => new JObject
        {
            ["id_user"] = id,
            ["nick"] = nick,
            ["session"] = session,
            ["social_id"] = socialId ?? "",
            ["data_saved_time"] = savedTime,
            ["video_reward_time"] = videoRewardTime,
            ["video_reward_steps"] = videoRewardSteps,
            ["resources"] = JObject.FromObject(resources),
        };

        public int Amount(string resource) => resources.TryGetValue(resource, out int amount) ? amount : 0;
    }

    sealed class Users
    {
        [JsonProperty] readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        [JsonProperty] int _guests;

        public User Create(GameData data)
        {
            User user = new User
            {
                id = Guid.NewGuid().ToString("N"),
                nick = "guest" + (++_guests),
                data = (JObject)data.NewPlayer["dynamicData"].DeepClone(),
            };
            foreach (JProperty resource in ((JObject)data.NewPlayer["resources"]).Properties())
                user.resources[resource.Name] = resource.Value.Value<int>();
            _users[user.id] = user;
            return user;
        }

        public User Find(string id) => id != null && _users.TryGetValue(id, out User user) ? user : null;

        /// <summary>The user a social account is linked to, or null.</summary>
        public User FindLinked(string socialId)
        {
            foreach (User user in _users.Values)
                if (socialId != null && user.socialId == socialId) return user;
            return null;
        }
    }
}
