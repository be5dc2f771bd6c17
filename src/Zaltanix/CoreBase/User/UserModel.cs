using System.Collections.Generic;
using Newtonsoft.Json;
using UniRx;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The player's account as the server sends it, and the session's own flags. Each resource
    /// amount is a reactive value, so that the views follow it.
    /// </summary>
    public class UserModel
    {
        public string id_user = string.Empty;
        public string nick = string.Empty;
        public string session = string.Empty;
        public string social_id = string.Empty;
        public int data_saved_time;
        public int video_reward_time;
        public int video_reward_steps;

        [JsonIgnore] public Dictionary<string, ReactiveProperty<int>> resources = new Dictionary<string, ReactiveProperty<int>>();

        [JsonIgnore] public bool isOffline = true;
        [JsonIgnore] public bool isTutorialRunning;
        [JsonIgnore] public bool wasMainTutorialShownThisSession;
        [JsonIgnore] public bool wasSaleShownThisSession;

        public string Id => id_user;

        public bool IsUserModelLinked => !string.IsNullOrEmpty(social_id);

        /// <summary>The amounts the server sends; each one updates its reactive value in place.</summary>
        [JsonProperty("resources", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private Dictionary<string, int> ResourceAmounts
        {
            get
            {
                Dictionary<string, int> amounts = new Dictionary<string, int>();
                foreach (KeyValuePair<string, ReactiveProperty<int>> resource in resources)
                {
                    amounts[resource.Key] = resource.Value.Value;
                }
                return amounts;
            }
            set
            {
                foreach (KeyValuePair<string, int> amount in value)
                {
                    GetResource(amount.Key).Value = amount.Value;
                }
            }
        }

        public ReactiveProperty<int> GetResource(string id)
        {
            if (!resources.TryGetValue(id, out ReactiveProperty<int> resource))
            {
                resources[id] = resource = new ReactiveProperty<int>(0);
            }
            return resource;
        }
    }
}
