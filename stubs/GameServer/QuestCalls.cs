// Stand-in for the game server's quest calls (not the real one): claiming a completed quest's
// reward, with the quest that follows it in its group.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The server's error codes for quest claims (the client's zaltanix.ErrorCodes has the same).</summary>
    static class QuestErrors
    {
        public const int NotCompleted = 301;
        public const int AlreadyClaimed = 302;
    }

    sealed partial class Call
    {
        Action QuestHandler()
        {
            switch (_name)
            {
                case "CallQuestsClaim": return ClaimQuest;
                default: return null;
            }
        }

        /// <summary>
        /// Marks a completed quest of one of the player's groups claimed and gives its rewards: a
        /// resource, or the prize of the gacha spin it names. A quest resolved at the server must be
        /// completed in the server's data; the others are completed by the client's word. The quest
        /// leaves its group, and the group's next quest (by the template's order) joins it.
        /// </summary>
        void ClaimQuest()
        {
            JObject group = _user.data["questsGroups"]?[Text("questGroup") ?? ""] as JObject;
            JObject quest = _user.data["quests"]?[Text("quest") ?? ""] as JObject;
            JObject template = quest == null ? null : _server.data.Section("quests")?[quest.Value<string>("template_id") ?? ""] as JObject;
            if (group == null || template == null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (quest.Value<bool?>("is_claimed") == true)
            {
                Fail(QuestErrors.AlreadyClaimed);
                return;
            }
            if (!((group["quests"] as JArray)?.Values<string>().Contains(quest.Value<string>("id")) ?? false))
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (template.Value<bool?>("resolved_at_server") == true && quest.Value<bool?>("is_completed") != true)
            {
                Fail(QuestErrors.NotCompleted);
                return;
            }

            quest["is_completed"] = true;
            quest["is_claimed"] = true;
            JArray prizes = new JArray();
            string[] resources = template["reward_resource"]?.Values<string>().ToArray() ?? new string[0];
            int[] amounts = template["reward_amount"]?.Values<int>().ToArray() ?? new int[0];
            for (int i = 0; i < resources.Length && i < amounts.Length; i++)
            {
                if (_server.data.Section("gachaSpins")?[resources[i]] is JObject spin)
                {
                    prizes.Add(Spin(spin));
                }
                else if (!string.IsNullOrEmpty(resources[i]) && resources[i] != "none")
                {
                    Give(resources[i], amounts[i]);
                }
            }
            _reply["questGachaReward"] = new JObject { ["gacha"] = prizes };

            string questId = quest.Value<string>("id");
            string groupId = group.Value<string>("id");
            ((JArray)group["quests"]).Where(id => id.Value<string>() == questId).ToList().ForEach(id => id.Remove());
            string next = NextQuest(group, quest.Value<string>("template_id"));
            UserChanged("resources");
            DataChanged("quests", questId);
            if (next != null)
            {
                DataChanged("quests", next);
            }
            DataChanged("questsGroups", groupId);
        }

        /// <summary>One prize of a gacha spin, picked at random, given to the player.</summary>
        JObject Spin(JObject spin)
        {
            string[] prizes = spin["prizes"].Values<string>().ToArray();
            int[] amounts = spin["amounts"].Values<int>().ToArray();
            int pick = Draws.Next(prizes.Length);
            return new JObject { ["Type"] = GiveAny(prizes[pick], amounts[pick]), ["json"] = prizes[pick], ["value"] = amounts[pick] };
        }

        /// <summary>Adds to the group the quest that follows the template in the group's order, if any; its id, else null.</summary>
        string NextQuest(JObject group, string claimedTemplate)
        {
            string[] order = (_server.data.Section("questGroups")?[group.Value<string>("template_id") ?? ""]?["quests"] as JArray)?.Values<string>().ToArray();
            int next = order == null ? -1 : Array.IndexOf(order, claimedTemplate) + 1;
            if (next <= 0 || next >= order.Length || !(_server.data.Section("quests")?[order[next]] is JObject template))
            {
                return null;
            }
            string id = order[next] + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            if (!(_user.data["quests"] is JObject quests))
            {
                _user.data["quests"] = quests = new JObject();
            }
            quests[id] = new JObject
            {
                ["id"] = id,
                ["template_id"] = order[next],
                ["start_time"] = _server.Now,
                ["goal_start_amount"] = new JArray(Enumerable.Repeat(0, (template["goal_value"] as JArray)?.Count ?? 0)),
                ["is_completed"] = false,
                ["is_claimed"] = false,
            };
            ((JArray)group["quests"]).Add(id);
            return id;
        }
    }
}
