using System;
using System.Collections.Generic;
using UniRx;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zenject;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.buildingservice;
using zaltanix.coreserver.controllers;

namespace zaltanix.buildings
{
    /// <summary>
    /// The player's buildings on the server's clock. A building's level is the one it has or is
    /// being built to (0 for a new one); while building it produces nothing, once done it stores
    /// what it produces up to its level's limit, boost_factor times as fast while boosted. Each
    /// action is checked and applied here at once and returns an ErrorCodes value; with the server
    /// flag it is also sent to the server, and a refusal there is a SyncErrorEvent.
    /// </summary>
    public class BuildingSystem
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private IGameStaticModel _staticModel;
        [Inject] private IWarehouse<Building> _warehouse;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private CallFactory _callFactory;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public List<Building> buildings { get; } = new List<Building>();

        private int Now => _serverTime.GetServerTimestamp();

        /// <summary>Takes the buildings the player's data holds.</summary>
        public void Init()
        {
            buildings.Clear();
            foreach (string id in _dynamicModel.Buildings)
            {
                Add(_dynamicModel.GetBuilding(id));
            }
        }

        /// <summary>Moves every building's production and boost on to now.</summary>
        public void UpdateTime()
        {
            foreach (Building building in buildings)
            {
                UpdateBoostState(building.Id);
                Produce(building.Id, Now);
            }
        }

        public bool CheckBuildCompletion(string id)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            return model != null && model.bIsBuilding == 1 && CalculateBuildRemainingTime(id, model.level) == 0;
        }

        /// <summary>Ends a boost whose time is over.</summary>
        public void UpdateBoostState(string id)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model != null && model.bIsBoosted == 1 && CalculateRemainingBoostTime(id) == 0)
            {
                Produce(id, model.boostStartTime + Static(model).boost_time);
                model.bIsBoosted = 0;
            }
        }

        public int CalculateBuildRemainingTime(string id, int level)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            return Math.Max(0, model.buildStartTime + Static(model).build_time[level] - Now);
        }

        public int CalculateRemainingBoostTime(string id)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            return model.bIsBoosted == 1 ? Math.Max(0, model.boostStartTime + Static(model).boost_time - Now) : 0;
        }

        public string GetNewBuildingId(string templateId)
        {
            int number = 1;
            while (_dynamicModel.GetBuilding(templateId + "_" + number) != null)
            {
                number++;
            }
            return templateId + "_" + number;
        }

        /// <summary>The gems that buy an amount of a resource.</summary>
        public int GetPremiumForResource(string resource, int amount)
        {
            return (int)Math.Ceiling(amount * _staticModel.GetResource(resource).premium_price);
        }

        public int Create(string id, string templateId, bool server = false)
        {
            return Create<CallCreate>(id, templateId, false, server);
        }

        public int CreateInstantly(string id, string templateId, bool server = false)
        {
            return Create<CallCreateInstantly>(id, templateId, true, server);
        }

        /// <summary>Starts building the level after the given one, which must be the building's own.</summary>
        public int Build(string id, int level, bool server = false)
        {
            return LevelUp<CallLevelUp>(id, level, false, server);
        }

        public int BuildInstantly(string id, int level, bool server = false)
        {
            return LevelUp<CallLevelUpInstantly>(id, level, true, server);
        }

        /// <summary>Stops a build and gives its price back; a building cancelled before its first level is gone.</summary>
        public int CancelBuild(string id, bool server = false)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null) return ErrorCodes.BuildingsNotFound;
            if (model.bIsBuilding == 0) return ErrorCodes.BuildingsNotBuilding;

            BuildingStaticModel template = Static(model);
            _userModel.GetResource(template.cost_resource[model.level]).Value += template.cost_amount[model.level];
            model.level--;
            model.bIsBuilding = 0;
            model.lastProductionTime = Now;
            if (model.level < 0)
            {
                buildings.Remove(_warehouse.Find(id));
                _warehouse.Unregister(id);
                _dynamicModel.RemoveBuilding(id);
            }
            Send<CallCancelLevelUp>(id, server);
            return ErrorCodes.BuildingsNone;
        }

        public int FinishBuild(string id, bool server = false)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null) return ErrorCodes.BuildingsNotFound;
            if (model.bIsBuilding == 0) return ErrorCodes.BuildingsNotBuilding;
            if (!CheckBuildCompletion(id)) return ErrorCodes.BuildingsNotFinished;

            Finish(model);
            Send<CallFinishLevelUp>(id, server);
            return ErrorCodes.BuildingsNone;
        }

        /// <summary>Ends a build now, for the gems its remaining time costs.</summary>
        public int FinishBuildInstantly(string id, bool server = false)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null) return ErrorCodes.BuildingsNotFound;
            if (model.bIsBuilding == 0) return ErrorCodes.BuildingsNotBuilding;
            if (!Pay("gems", 0, GetPremiumForTime(CalculateBuildRemainingTime(id, model.level)))) return ErrorCodes.BuildingsNotEnoughResources;

            Finish(model);
            Send<CallFinishLevelUpInstantly>(id, server);
            return ErrorCodes.BuildingsNone;
        }

        /// <summary>Gives the player what the building stored, and returns how much that was.</summary>
        public int CollectResources(string id, bool server = false)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null || model.bIsBuilding == 1) return 0;

            Produce(id, Now);
            int collected = model.storedResources;
            _userModel.GetResource(Static(model).resource_produced[model.level]).Value += collected;
            model.storedResources = 0;
            Send<CallCollect>(id, server);
            return collected;
        }

        public int BoostProduction(string id, bool server = false)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null) return ErrorCodes.BuildingsNotFound;
            if (model.bIsBuilding == 1) return ErrorCodes.BuildingsIsBuilding;
            if (model.bIsBoosted == 1) return ErrorCodes.BuildingsAlreadyBoosted;

            Produce(id, Now);
            model.bIsBoosted = 1;
            model.boostStartTime = Now;
            Send<CallBoost>(id, server);
            return ErrorCodes.BuildingsNone;
        }

        private int Create<T>(string id, string templateId, bool instantly, bool server) where T : CallCreate
        {
            if (_dynamicModel.GetBuilding(id) != null) return ErrorCodes.BuildingsAlreadyExists;
            BuildingStaticModel template = _staticModel.GetBuilding(templateId);
            if (template == null) return ErrorCodes.BuildingsInvalidTemplate;
            if (!Pay(template.cost_resource[0], template.cost_amount[0], instantly ? GetPremiumForTime(template.build_time[0]) : 0))
            {
                return ErrorCodes.BuildingsNotEnoughResources;
            }

            BuildingDynamicModel model = new BuildingDynamicModel
            {
                id = id,
                templateId = templateId,
                level = 0,
                bIsBuilding = instantly ? 0 : 1,
                buildStartTime = Now,
                lastProductionTime = Now,
            };
            _dynamicModel.SetBuilding(id, model);
            Add(model);
            Send<T>(id, server, call => call.StaticId = templateId);
            return ErrorCodes.BuildingsNone;
        }

        private int LevelUp<T>(string id, int level, bool instantly, bool server) where T : CallBuilding
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model == null) return ErrorCodes.BuildingsNotFound;
            if (model.bIsBuilding == 1) return ErrorCodes.BuildingsIsBuilding;
            if (level != model.level) return ErrorCodes.BuildingsInvalidLevel;
            BuildingStaticModel template = Static(model);
            int next = level + 1;
            if (next >= template.build_time.Length) return ErrorCodes.BuildingsMaxLevel;
            if (!Pay(template.cost_resource[next], template.cost_amount[next], instantly ? GetPremiumForTime(template.build_time[next]) : 0))
            {
                return ErrorCodes.BuildingsNotEnoughResources;
            }

            Produce(id, Now);
            model.level = next;
            model.bIsBuilding = instantly ? 0 : 1;
            model.buildStartTime = Now;
            model.lastProductionTime = Now;
            Send<T>(id, server);
            return ErrorCodes.BuildingsNone;
        }

        private void Finish(BuildingDynamicModel model)
        {
            model.bIsBuilding = 0;
            model.lastProductionTime = Now;
        }

        /// <summary>
        /// Stores what a done building produced in the whole production periods up to a time; a
        /// boost that ended before that time is produced boosted up to its end, and is over.
        /// </summary>
        private void Produce(string id, int time)
        {
            BuildingDynamicModel model = _dynamicModel.GetBuilding(id);
            if (model.bIsBuilding == 1 || model.level < 0) return;
            BuildingStaticModel template = Static(model);
            int boostEnd = model.boostStartTime + template.boost_time;
            if (model.bIsBoosted == 1 && time > boostEnd)
            {
                Produce(id, boostEnd);
                model.bIsBoosted = 0;
            }
            int periods = (time - model.lastProductionTime) / template.production_time;
            if (periods <= 0) return;

            int factor = model.bIsBoosted == 1 && time <= boostEnd ? template.boost_factor : 1;
            model.storedResources = Math.Min(template.max_stored[model.level], model.storedResources + periods * template.production_amount[model.level] * factor);
            model.lastProductionTime += periods * template.production_time;
        }

        /// <summary>The gems that skip a wait.</summary>
        private int GetPremiumForTime(int seconds)
        {
            return (int)Math.Ceiling(seconds / (double)_staticModel.GetConfiguration().seconds_per_gem);
        }

        /// <summary>Takes a price, and the gems of an instant action, from the player's resources if they cover both.</summary>
        private bool Pay(string resource, int amount, int gems = 0)
        {
            ReactiveProperty<int> price = _userModel.GetResource(resource);
            ReactiveProperty<int> premium = _userModel.GetResource("gems");
            if (price.Value < amount || premium.Value < gems + (resource == "gems" ? amount : 0))
            {
                return false;
            }
            price.Value -= amount;
            premium.Value -= gems;
            return true;
        }

        private void Add(BuildingDynamicModel model)
        {
            Building building = new Building();
            building.Init(Static(model), model);
            _warehouse.Register(model.id, building);
            buildings.Add(building);
        }

        private BuildingStaticModel Static(BuildingDynamicModel model)
        {
            return _staticModel.GetBuilding(model.templateId);
        }

        /// <summary>Sends the building's action to the server, when asked to; a refusal means the client is out of step.</summary>
        private void Send<T>(string id, bool server, Action<T> setUp = null) where T : CallBuilding
        {
            if (!server) return;
            T call = _callFactory.Create<T>();
            call.Id = id;
            call.Time = Now;
            setUp?.Invoke(call);
            call.Call(null, reply => _messageBus.Notify(new SyncErrorEvent()));
        }
    }
}
