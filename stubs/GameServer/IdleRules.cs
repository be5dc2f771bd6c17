// Stand-in for the idle game's server rules on what is given and on daily logins (not the real
// one): a purchase's or a prize's id is a resource, a booster (an item, stacked by its template) or
// levels of a premium research; a sign-in a day after the last counted one counts a daily login.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed partial class Call
    {
        const int Day = 24 * 60 * 60;

        /// <summary>Gives what an id names: an item of the static data (added to the player's stack of it), a premium research (levels, up to its max), else a resource. Answers the kind given: ITEMS, RESEARCH or RESOURCES.</summary>
        string GiveAny(string id, int amount)
        {
            if (_server.data.Section("items")?[id ?? ""] != null)
            {
                if (!(_user.data["items"] is JObject items)) _user.data["items"] = items = new JObject();
                JObject item = items.Properties().Select(p => p.Value).OfType<JObject>().FirstOrDefault(i => i.Value<string>("templateId") == id);
                if (item == null)
                {
                    string itemId = "item_" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    items[itemId] = item = new JObject { ["id"] = itemId, ["templateId"] = id, ["level"] = 0, ["quantity"] = 0 };
                }
                item["quantity"] = item.Value<int>("quantity") + amount;
                DataChanged("items", item.Value<string>("id"));
                return "ITEMS";
            }
            if (_server.data.Section("premiumResearches")?[id ?? ""] is JObject research)
            {
                if (!(_user.data["premiumResearches"] is JObject owned)) _user.data["premiumResearches"] = owned = new JObject();
                int level = Math.Min(research.Value<int>("max_level"), (owned[id]?.Value<int?>("level") ?? 0) + amount);
                owned[id] = new JObject { ["templateId"] = id, ["level"] = level };
                DataChanged("premiumResearches", id);
                return "RESEARCH";
            }
            Give(id, amount);
            UserChanged("resources");
            return "RESOURCES";
        }

        /// <summary>
        /// Where the game has daily quests: the first sign-in starts the count of daily logins; a
        /// sign-in a day or more after the last counted one adds one to the DAILY_LOGIN statistic
        /// and completes the player's quests whose statistic goals it reaches.
        /// </summary>
        void CountDailyLogin()
        {
            if (_server.data.Section("questGroups")?["DAILY_QUEST"] == null) return;
            if (!(_user.data["statistics"] is JObject statistics)) _user.data["statistics"] = statistics = new JObject();
            if (!(statistics["DAILY_LOGIN"] is JObject login))
            {
                statistics["DAILY_LOGIN"] = new JObject { ["id"] = "DAILY_LOGIN", ["int_value"] = 0, ["string_value"] = _server.Now.ToString() };
                return;
            }
            if (_server.Now - (int.TryParse(login.Value<string>("string_value"), out int last) ? last : 0) < Day) return;
            login["int_value"] = login.Value<int>("int_value") + 1;
            login["string_value"] = _server.Now.ToString();
            foreach (JObject quest in (_user.data["quests"] as JObject)?.Properties().Select(p => p.Value).OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                JObject template = _server.data.Section("quests")?[quest.Value<string>("template_id") ?? ""] as JObject;
                string[] checks = template?["goal_check"]?.Values<string>().ToArray() ?? new string[0];
                if (quest.Value<bool>("is_completed") || checks.Length == 0) continue;
                bool reached = true;
                for (int i = 0; i < checks.Length; i++)
                {
                    int start = quest["goal_start_amount"]?.ElementAtOrDefault(i)?.Value<int>() ?? 0;
                    int value = statistics[template["goal_parameter"][i].Value<string>()]?.Value<int>("int_value") ?? 0;
                    reached &= checks[i] == "CHECK_STATISTIC" && template["goal_context"][i].Value<string>() == "GLOBAL"
                        && value - start >= template["goal_value"][i].Value<int>();
                }
                if (reached) quest["is_completed"] = true;
            }
        }
    }
}
