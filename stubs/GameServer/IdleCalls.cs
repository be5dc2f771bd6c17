// Stand-in for the idle game's server calls (not the real one): its saves, premium researches,
// birds, boosters and video prizes, and the links of social accounts, answered from the user's
// state and the idle game's data.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The client's error codes these calls answer with (zaltanix.ErrorCodes).</summary>
    static class IdleErrors
    {
        public const int ErrorDownloadingGameData = 3;
        public const int SocialNetworkLinkDoesNotExist = 4;
    }

    sealed partial class Call
    {
        Action IdleHandler()
        {
            switch (_name)
            {
                case "CallSaveData": return SaveData;
                case "CallLoadData": return LoadData;
                case "CallLevelUpPremium": return LevelUpPremium;
                case "CallDroneKill": return DroneKill;
                case "CallDroneClaim": return DroneClaim;
                case "CallConsumeBoost": return ConsumeBoost;
                case "CallClaimVideoPrize": return ClaimVideoPrize;
                case "CallCheckLink": return CheckLink;
                case "CallUpdateLink": return UpdateLink;
                default: return null;
            }
        }

        /// <summary>Keeps the save and the time it was kept.</summary>
        void SaveData()
        {
            if (string.IsNullOrEmpty(Text("data")))
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            _user.save = Text("data");
            _user.savedTime = _server.Now;
            UserChanged("data_saved_time");
        }

        void LoadData()
        {
            if (_user.save == null)
            {
                Fail(IdleErrors.ErrorDownloadingGameData);
                return;
            }
            _reply["data"] = _user.save;
        }

        /// <summary>The next level of a premium research that is not an in-app, paid with gems: the research's price times price_increase for each level it has.</summary>
        void LevelUpPremium()
        {
            string id = Text("templateId") ?? "";
            JObject research = _server.data.Section("premiumResearches")?[id] as JObject;
            if (research == null || research.Value<bool?>("is_in_app") == true)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            if (!(_user.data["premiumResearches"] is JObject owned)) _user.data["premiumResearches"] = owned = new JObject();
            int level = owned[id]?.Value<int?>("level") ?? 0;
            if (level >= research.Value<int>("max_level"))
            {
                Fail(Errors.NotAvailable);
                return;
            }
            double basePrice = research["prices"]?.Values<double>().FirstOrDefault() ?? 0;
            double increase = research.Value<double?>("price_increase") ?? 1;
            int price = (int)Math.Floor(basePrice * Math.Pow(increase <= 0 ? 1 : increase, level));
            if (!Pay("gems", price)) return;
            owned[id] = new JObject { ["templateId"] = id, ["level"] = level + 1 };
            UserChanged("resources");
            DataChanged("premiumResearches", id);
        }

        /// <summary>A gold bird's gems: a tier drawn by the bird's probabilities, its prize_gems; kept until claimed.</summary>
        void DroneKill()
        {
            JObject bird = _server.data.Section("drones")?["GOLD"] as JObject;
            double[] chances = bird?["probabilities"]?.Values<double>().ToArray() ?? new double[0];
            int[] prizes = bird?["prize_gems"]?.Values<int>().ToArray() ?? new int[0];
            if (prizes.Length == 0)
            {
                Fail(Errors.NotAvailable);
                return;
            }
            double roll = Draws.NextDouble() * 100, sum = 0;
            int tier = 0;
            for (int i = 0; i < chances.Length; i++)
            {
                sum += chances[i];
                if (roll < sum)
                {
                    tier = i;
                    break;
                }
            }
            _user.pendingDroneGems = prizes[Math.Min(tier, prizes.Length - 1)];
            _reply["prizeGems"] = _user.pendingDroneGems;
        }

        void DroneClaim()
        {
            if (_user.pendingDroneGems <= 0)
            {
                Fail(Errors.NotAvailable);
                return;
            }
            Give("gems", _user.pendingDroneGems);
            _user.pendingDroneGems = 0;
            UserChanged("resources");
        }

        /// <summary>Uses one of the player's items made from the booster's id.</summary>
        void ConsumeBoost()
        {
            JObject items = _user.data["items"] as JObject;
            JProperty item = items?.Properties().FirstOrDefault(p => p.Value.Value<string>("templateId") == Text("boostId") && p.Value.Value<int>("quantity") > 0);
            if (item == null)
            {
                Fail(Errors.NotEnoughResources);
                return;
            }
            int quantity = item.Value.Value<int>("quantity") - 1;
            if (quantity > 0) item.Value["quantity"] = quantity;
            else item.Remove();
            DataChanged("items", item.Name);
        }

        /// <summary>The video prize: base gems plus step gems for each prize before, once video_wait_time passed since the last.</summary>
        void ClaimVideoPrize()
        {
            JObject configuration = (_server.data.Section("configuration") as JObject)?.Properties().FirstOrDefault()?.Value as JObject;
            if (configuration == null || _server.Now < _user.videoRewardTime + configuration.Value<int>("video_wait_time"))
            {
                Fail(Errors.NotAvailable);
                return;
            }
            Give("gems", configuration.Value<int>("video_base_amount") + _user.videoRewardSteps * configuration.Value<int>("video_step_amount"));
            _user.videoRewardTime = _server.Now;
            _user.videoRewardSteps++;
            UserChanged("resources", "video_reward_time", "video_reward_steps");
        }

        void CheckLink()
        {
            if (_server.users.FindLinked(Text("id")) == null) Fail(IdleErrors.SocialNetworkLinkDoesNotExist);
        }

        void UpdateLink()
        {
            if (string.IsNullOrEmpty(Text("id")) || Text("idUser") != _user.id || _server.users.FindLinked(Text("id")) != null)
            {
                Fail(Errors.InvalidParameters);
                return;
            }
            _user.socialId = Text("id");
            UserChanged("social_id");
        }
    }
}
