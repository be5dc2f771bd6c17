// Stand-in for the game server's building calls (not the real one): creates, builds, finishes,
// cancels, boosts, produces and collects a player's buildings at the times the calls send, by the
// rules of the buildings' static data.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    sealed partial class Call
    {
        /// <summary>The client's building error codes (zaltanix.ErrorCodes).</summary>
        static class BuildingErrors
        {
            public const int NotFound = 1001, AlreadyExists = 1002, InvalidTemplate = 1003, NotEnoughResources = 1004,
                IsBuilding = 1005, NotBuilding = 1006, NotFinished = 1007, MaxLevel = 1008;
        }

        Action BuildingHandler()
        {
            switch (_name)
            {
                case "CallCreate": return () => CreateBuilding(false);
                case "CallCreateInstantly": return () => CreateBuilding(true);
                case "CallFinishLevelUp": return () => FinishBuilding(false);
                case "CallFinishLevelUpInstantly": return () => FinishBuilding(true);
                case "CallLevelUp": return () => LevelUp(false);
                case "CallLevelUpInstantly": return () => LevelUp(true);
                case "CallCancelLevelUp": return CancelLevelUp;
                case "CallBoost": return Boost;
                case "CallProduce": return () => Building(b => Produce(b, Time));
                case "CallCollect": return Collect;
                default: return null;
            }
        }

        int Time => _data.Value<int>("Time");

        JObject Template(JObject building) => (JObject)_server.data.Section("buildings")?[building.Value<string>("templateId")];

        int At(JObject template, string field, int level) => template[field].Value<int>(level);

        /// <summary>The gems that skip a wait, at the configuration's seconds a gem.</summary>
        int PremiumForTime(int seconds)
        {
            int secondsPerGem = ((JObject)_server.data.Section("configuration")).Properties()
                .Select(p => p.Value.Value<int>("seconds_per_gem")).First();
            return (int)Math.Ceiling(Math.Max(0, seconds) / (double)secondsPerGem);
        }

        bool Building(Action<JObject> action)
        {
            string id = Text("Id");
            if (!(_user.data["buildings"]?[id] is JObject building)) return Fail(BuildingErrors.NotFound);
            action(building);
            if (_error != 0) return false;
            _reply["buildingId"] = id;
            DataChanged("buildings", id);
            return true;
        }

        bool PayBuilding(JObject template, int level, int gems)
        {
            string resource = template["cost_resource"].Value<string>(level);
            int amount = At(template, "cost_amount", level);
            if (_user.Amount(resource) < amount || _user.Amount("gems") < gems + (resource == "gems" ? amount : 0))
                return Fail(BuildingErrors.NotEnoughResources);
            Pay(resource, amount);
            Pay("gems", gems);
            UserChanged("resources");
            return true;
        }

        void CreateBuilding(bool instantly)
        {
            string id = Text("Id");
            if (!(_user.data["buildings"] is JObject buildings)) _user.data["buildings"] = buildings = new JObject();
            if (buildings[id] != null)
            {
                Fail(BuildingErrors.AlreadyExists);
                return;
            }
            if (!(_server.data.Section("buildings")?[Text("StaticId") ?? ""] is JObject template))
            {
                Fail(BuildingErrors.InvalidTemplate);
                return;
            }
            if (!PayBuilding(template, 0, instantly ? PremiumForTime(At(template, "build_time", 0)) : 0)) return;
            buildings[id] = new JObject
            {
                ["id"] = id,
                ["templateId"] = Text("StaticId"),
                ["level"] = 0,
                ["bIsBuilding"] = instantly ? 0 : 1,
                ["buildStartTime"] = Time,
                ["bIsBoosted"] = 0,
                ["boostStartTime"] = 0,
                ["storedResources"] = 0,
                ["lastProductionTime"] = Time,
            };
            _reply["buildingId"] = id;
            DataChanged("buildings", id);
        }

        int Remaining(JObject building) =>
            building.Value<int>("buildStartTime") + At(Template(building), "build_time", building.Value<int>("level")) - Time;

        void FinishBuilding(bool instantly) => Building(b =>
        {
            if (b.Value<int>("bIsBuilding") == 0)
            {
                Fail(BuildingErrors.NotBuilding);
                return;
            }
            if (!instantly && Remaining(b) > 0)
            {
                Fail(BuildingErrors.NotFinished);
                return;
            }
            if (instantly && !PayGems(PremiumForTime(Remaining(b)))) return;
            b["bIsBuilding"] = 0;
            b["lastProductionTime"] = Time;
        });

        bool PayGems(int gems)
        {
            if (!Pay("gems", gems)) return Fail(BuildingErrors.NotEnoughResources);
            UserChanged("resources");
            return true;
        }

        void LevelUp(bool instantly) => Building(b =>
        {
            if (b.Value<int>("bIsBuilding") == 1)
            {
                Fail(BuildingErrors.IsBuilding);
                return;
            }
            JObject template = Template(b);
            int next = b.Value<int>("level") + 1;
            if (next >= template["build_time"].Count())
            {
                Fail(BuildingErrors.MaxLevel);
                return;
            }
            if (!PayBuilding(template, next, instantly ? PremiumForTime(At(template, "build_time", next)) : 0)) return;
            Produce(b, Time);
            b["level"] = next;
            b["bIsBuilding"] = instantly ? 0 : 1;
            b["buildStartTime"] = Time;
            b["lastProductionTime"] = Time;
        });

        void CancelLevelUp()
        {
            Building(b =>
            {
                if (b.Value<int>("bIsBuilding") == 0)
                {
                    Fail(BuildingErrors.NotBuilding);
                    return;
                }
                JObject template = Template(b);
                int level = b.Value<int>("level");
                Give(template["cost_resource"].Value<string>(level), At(template, "cost_amount", level));
                UserChanged("resources");
                b["level"] = level - 1;
                b["bIsBuilding"] = 0;
                b["lastProductionTime"] = Time;
                if (level == 0) ((JObject)_user.data["buildings"]).Remove(Text("Id"));
            });
        }

        void Boost() => Building(b =>
        {
            if (b.Value<int>("bIsBuilding") == 1)
            {
                Fail(BuildingErrors.IsBuilding);
                return;
            }
            Produce(b, Time);
            b["bIsBoosted"] = 1;
            b["boostStartTime"] = Time;
        });

        void Collect() => Building(b =>
        {
            if (b.Value<int>("bIsBuilding") == 1) return;
            Produce(b, Time);
            Give(Template(b)["resource_produced"].Value<string>(b.Value<int>("level")), b.Value<int>("storedResources"));
            UserChanged("resources");
            b["storedResources"] = 0;
        });

        /// <summary>
        /// Stores what a done building produced in the whole production periods up to a time, twice
        /// as much while boosted, up to its limit; a boost that ended before that time is produced
        /// boosted up to its end, and is over.
        /// </summary>
        void Produce(JObject b, int time)
        {
            if (b.Value<int>("bIsBuilding") == 1 || b.Value<int>("level") < 0) return;
            JObject template = Template(b);
            int boostEnd = b.Value<int>("boostStartTime") + template.Value<int>("boost_time");
            if (b.Value<int>("bIsBoosted") == 1 && time > boostEnd)
            {
                Produce(b, boostEnd);
                b["bIsBoosted"] = 0;
            }
            int level = b.Value<int>("level");
            int periods = (time - b.Value<int>("lastProductionTime")) / template.Value<int>("production_time");
            if (periods <= 0) return;
            bool boosted = b.Value<int>("bIsBoosted") == 1 && time <= boostEnd;
            int produced = periods * At(template, "production_amount", level) * (boosted ? template.Value<int>("boost_factor") : 1);
            b["storedResources"] = Math.Min(At(template, "max_stored", level), b.Value<int>("storedResources") + produced);
            b["lastProductionTime"] = b.Value<int>("lastProductionTime") + periods * template.Value<int>("production_time");
        }
    }
}
