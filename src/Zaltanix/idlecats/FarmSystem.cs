using System;
using System.Collections.Generic;
using Zaltanix.Airport.Achievements;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.ui;
using Zaltanix.Core.Game.Base.Model.Quests;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The farms' simulation. A farm's crops hold its plants (maxPlants, from the crops' levels);
    /// plants grow by themselves (plantsIncreasePerMin, from the researches) and a tap on a crop
    /// adds one while the cats have resistance left. Each plant gives fruits_per_plant fruits a
    /// minute; the vehicles carry up to vehicleCapacity fruits a minute to the market, where each
    /// is worth fruitValue (the fruit of the farm's level, raised by the researches). Tapping also
    /// raises the farm's tap bonus (tapValueMultiplier, x1 up to x tap_bonus), which multiplies its
    /// earnings and falls back once the taps stop. The earnings of all farms are multiplied by the
    /// infinity seeds' bonus, the video power-up and the bolt boosters; away from the game the
    /// silos keep the base earnings (without the tap bonus and the timed boosts) for up to their
    /// total duration.
    /// </summary>
    public class FarmSystem
    {
        /// <summary>The most plants of one farm that unlock each achievement of achievement_farm_plants_ids.</summary>
        public static readonly double[] achievement_farm_plants = { 50000, 250000, 1000000, 50000000, 150000000, 300000000 };
        public static readonly string[] achievement_farm_plants_ids =
        {
            AchievementsIds.PASSENGERS_50K, AchievementsIds.PASSENGERS_250K, AchievementsIds.PASSENGERS_1M,
            AchievementsIds.PASSENGERS_50M, AchievementsIds.PASSENGERS_150M, AchievementsIds.PASSENGERS_300M,
        };

        /// <summary>The money held that unlocks each achievement of achievement_cash_money_ids.</summary>
        public static readonly double[] achievement_cash_money = { 1e6, 1e9, 1e12, 1e15, 1e21, 1e33 };
        public static readonly string[] achievement_cash_money_ids =
        {
            AchievementsIds.EARN_MILLION, AchievementsIds.EARN_BILLION, AchievementsIds.EARN_TRILLION,
            AchievementsIds.EARN_QUADRILLION, AchievementsIds.EARN_SEXTILLION, AchievementsIds.EARN_DECILLION,
        };

        /// <summary>The least earnings a second that the birds' cash prizes count from.</summary>
        public const double MIN_MONEY_EARNINGS = 1;

        [Inject] private GameController _gameController;
        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private UserController _userController;
        [Inject(Id = "localplayer")] private UserModel _userModel;
        [Inject] private MenuController _menuController;
        [Inject] private MenuProvider _menuProvider;

        /// <summary>Set once the player was asked to rate the game (PlayerPrefsX).</summary>
        public const string KEY_REVIEW_ASKED = "ReviewAsked";

        public ModelManager<FarmModel> modelManager { get; } = new ModelManager<FarmModel>();

        /// <summary>The first farm's level.</summary>
        public int Level => GetModel(0)?.dynamicModel.level ?? 0;

        private GameModel model => _gameController.model;

        /// <summary>Whether the farms run; the game's load fills them after Enable.</summary>
        public bool isEnabled { get; private set; }

        public void Enable()
        {
            modelManager.models.Clear();
            isEnabled = true;
        }

        public void Disable()
        {
            isEnabled = false;
        }

        /// <summary>The farm of that type index, or null when the player has none.</summary>
        public FarmModel GetModel(int typeIndex)
        {
            return modelManager.models.Find(farm => farm.staticModel.type_index == typeIndex);
        }

        public void AddModel(FarmModel farmModel)
        {
            modelManager.models.Add(farmModel);
            RefreshFarm(farmModel);
        }

        /// <summary>A farm as it starts (bought, evolved or after a prestige): one crop and one vehicle at level 0, no plants, its researches at level 0, the cats rested. Its level and discovered fruits stay.</summary>
        public void ResetFarm(FarmModel farmModel)
        {
            FarmDynamicModel farm = farmModel.dynamicModel;
            farm.plants = 0;
            farm.fruitsProduced = 0;
            farm.cropLevels.Clear();
            farm.cropLevels.Add(0);
            farm.vehicleLevels.Clear();
            farm.vehicleLevels.Add(0);
            farmModel.cropPlantModes.Clear();
            farmModel.cropPlantModes.Add(-2);
            foreach (ResearchModel research in farmModel.researches)
            {
                research.level = 0;
            }
            farmModel.lastClickTimeLeft = 0;
            RefreshFarm(farmModel);
            farmModel.resistance = farmModel.maxResistance;
        }

        /// <summary>Runs the farms for a frame: the cats rest, the plants grow, the vehicles carry the fruit and the money comes in.</summary>
        public void UpdateSystem(float deltaTime)
        {
            if (!isEnabled || model == null)
            {
                return;
            }
            double earnings = 0;
            foreach (FarmModel farm in modelManager.models)
            {
                UpdateTap(farm, deltaTime);
                if (farm.plants < farm.maxPlants)
                {
                    farm.plants = Math.Min(farm.maxPlants, farm.plants + farm.GetPlantsIncreasePerSec() * deltaTime);
                }
                farm.cropWarningMode = farm.plants >= farm.maxPlants ? FarmModel.eWarningMode.ENABLED : FarmModel.eWarningMode.DISABLED;
                farm.vehicleWarningMode = farm.GetFruitsProduced() > farm.vehicleCapacity ? FarmModel.eWarningMode.ENABLED : FarmModel.eWarningMode.DISABLED;
                double shipped = GetFruitsShippedPerSecond(farm);
                farm.dynamicModel.fruitsProduced += shipped * deltaTime;
                earnings += shipped * farm.fruitValue * farm.tapValueMultiplier;
            }
            earnings *= GetEarningsMultiplier(_serverTimeController.GetServerTimestamp());
            model.moneyEarnings = earnings;
            model.AddMoney(earnings * deltaTime);
            _gameController.RefreshQuestProgress();
            CheckChallenge();
            UpdateTutorialStatus();
            AskForReview();
        }

        /// <summary>
        /// The challenge being played is completed once each farm it names (in pairs of fruit level
        /// and plants, a pair a farm) is at that level with that many plants: it waits among the
        /// completed ones of its group to be claimed, the next challenge is set, and the main menu
        /// tells it.
        /// </summary>
        private void CheckChallenge()
        {
            Quest challenge = model.currentChallenge;
            if (challenge == null || model.currentLocalChallenge == null)
            {
                return;
            }
            double[] goals = challenge.Template.local_goal_values;
            for (int j = 0; j + 1 < goals.Length; j += 2)
            {
                FarmModel farm = GetModel(j / 2);
                if (farm == null || farm.dynamicModel.level != (int)goals[j] || farm.plants < goals[j + 1])
                {
                    return;
                }
            }
            model.currentLocalChallenges[challenge.Template.group_id] = model.currentLocalChallenge;
            _gameController.SetNewChallenge();
            _menuProvider.GetMenuNow<MainMenu>("MainMenu").RefreshQuestButton();
        }

        /// <summary>
        /// A tap on a farm's crop: a plant more (the ultra cat booster's bonus of them while it
        /// runs, without tiring the cats) and a higher tap bonus. Refused while the crops are full
        /// or the cats have no resistance left.
        /// </summary>
        public bool AddPlants(FarmModel farmModel)
        {
            if (!isEnabled || farmModel.resistance < 1f || farmModel.plants >= farmModel.maxPlants)
            {
                return false;
            }
            bool ultraCat = model.GetBoosterEndTimestamp(BoosterStaticModel.eBoosterId.ULTRA_CAT) > _serverTimeController.GetServerTimestamp();
            BoosterStaticModel booster = ultraCat ? _gameStaticModel.GetBooster(BoosterStaticModel.eBoosterId.ULTRA_CAT.ToString()) : null;
            double added = booster != null ? Math.Max(1f, booster.bonus) : 1;
            farmModel.plants = Math.Min(farmModel.maxPlants, farmModel.plants + added);
            if (booster == null)
            {
                farmModel.resistance -= 1f;
            }
            FarmStaticModel farm = farmModel.staticModel;
            farmModel.lastClickTimeLeft = farm.resistance_regen_wait;
            farmModel.tapValueMultiplier = Math.Min(farmModel.maxTapValueMult,
                farmModel.tapValueMultiplier + farm.tap_bonus_per_tap * (1f + farmModel.tapValueMultiplierIncrease));
            _gameController.RefreshQuestProgress();
            return true;
        }

        /// <summary>The fruits a farm's vehicles carry a second: what its plants give, up to what its vehicles carry.</summary>
        public double GetFruitsShippedPerSecond(FarmModel farmModel)
        {
            return Math.Min(farmModel.GetFruitsProduced(), farmModel.vehicleCapacity) / 60.0;
        }

        /// <summary>What the farms earn a second without the tap bonus and the timed boosts.</summary>
        public double GetBaseMoneyEarnings()
        {
            double earnings = 0;
            foreach (FarmModel farm in modelManager.models)
            {
                earnings += GetFruitsShippedPerSecond(farm) * farm.fruitValue;
            }
            return earnings;
        }

        /// <summary>The earnings a second, at least MIN_MONEY_EARNINGS.</summary>
        public double GetMoneyEarningsWithMinimum()
        {
            return Math.Max(model.moneyEarnings, MIN_MONEY_EARNINGS);
        }

        /// <summary>What multiplies the earnings at that time: the infinity seeds' bonus, the video power-up and the bolt boosters that run then.</summary>
        public double GetEarningsMultiplier(int timestamp)
        {
            double multiplier = GetInfinitySeedsMultiplier();
            GameConfigStaticModel config = _gameStaticModel.GetGameConfig();
            if (model.finishVideoPowerUpTimestamp > timestamp && config != null && config.video_power_up > 0)
            {
                multiplier *= config.video_power_up;
            }
            foreach (BoosterStaticModel.eBoosterId bolt in new[] { BoosterStaticModel.eBoosterId.BOLT_2, BoosterStaticModel.eBoosterId.BOLT_4, BoosterStaticModel.eBoosterId.BOLT_50 })
            {
                BoosterStaticModel booster = _gameStaticModel.GetBooster(bolt.ToString());
                if (booster != null && model.GetBoosterEndTimestamp(bolt) > timestamp)
                {
                    multiplier *= booster.bonus;
                }
            }
            return multiplier;
        }

        /// <summary>The earnings bonus of one infinity seed: the game's bonus a seed, raised by each ancient seed of the player.</summary>
        public double GetInfinitySeedsBonus()
        {
            GameConfigStaticModel config = _gameStaticModel.GetGameConfig();
            return config.infinity_seed_bonus * (1.0 + _userController.GetResourceAmount("ancient_seeds") * config.ancient_seed_bonus);
        }

        private double GetInfinitySeedsMultiplier()
        {
            return 1.0 + model.infinitySeeds * GetInfinitySeedsBonus();
        }

        /// <summary>The money of the time between two server times, as the time machine pays it: the base earnings with the boosts running at the start.</summary>
        public double CalculateMoneyEarned(int fromTimestamp, int toTimestamp)
        {
            return GetBaseMoneyEarnings() * GetEarningsMultiplier(fromTimestamp) * Math.Max(0, toTimestamp - fromTimestamp);
        }

        /// <summary>The money the silos kept while the player was away: the base earnings with the infinity seeds' bonus, for the time away up to the silos' total duration.</summary>
        public double CalculateSilosMoneyEarned(int fromTimestamp, int toTimestamp)
        {
            double seconds = Math.Min(Math.Max(0, toTimestamp - fromTimestamp), _gameController.GetTotalSilosDuration());
            return GetBaseMoneyEarnings() * GetInfinitySeedsMultiplier() * seconds;
        }

        /// <summary>The infinity seeds a prestige gives now: (money earned since the last prestige / divider) ^ exponent, rounded down.</summary>
        public double GetPrestigeEarned()
        {
            GameConfigStaticModel config = _gameStaticModel.GetGameConfig();
            if (config.prestige_earned_divider <= 0)
            {
                return 0;
            }
            return Math.Floor(Math.Pow(model.totalMoneyEarned / config.prestige_earned_divider, config.prestige_earned_exponent));
        }

        /// <summary>
        /// Starts the tutorial whose time has come, while none runs and no popup is open, and tells
        /// the rest of the game whether one runs (the user's isTutorialRunning).
        /// </summary>
        public void UpdateTutorialStatus()
        {
            if (!_gameController.IsSomeTutorialEnabled() && _menuController.PeekTopPopup() == null)
            {
                NextTutorial()?.Enable();
                if (_gameController.mainTutorial.isRunning)
                {
                    _userModel.wasMainTutorialShownThisSession = true;
                }
            }
            _userModel.isTutorialRunning = _gameController.IsSomeTutorialEnabled();
        }

        /// <summary>
        /// The main tutorial until it is completed; then, of those not completed, on the first farm:
        /// discovering its second fruit once the money pays for it, evolving to it once the money pays
        /// for that, the prestige once it gives the tutorial's infinity seeds, and after the first
        /// prestige its end.
        /// </summary>
        private IdleCatsTutorialController NextTutorial()
        {
            GameController game = _gameController;
            FarmModel farm = GetModel(0);
            if (game.mainTutorial.CanBeEnabled() || farm == null)
            {
                return farm == null ? null : game.mainTutorial;
            }
            if (game.discoverTutorial.CanBeEnabled() && farm.fruitLevelDiscovered < 1)
            {
                return model.currentMoney >= farm.staticModel.discover_prices[1] ? game.discoverTutorial : null;
            }
            if (game.evolveTutorial.CanBeEnabled() && farm.dynamicModel.level < 1)
            {
                return model.currentMoney >= farm.staticModel.evolve_prices[1] ? game.evolveTutorial : null;
            }
            if (game.prestigeTutorial.CanBeEnabled())
            {
                bool earnsSeeds = model.infinitySeeds <= 0 && GetPrestigeEarned() >= _gameStaticModel.GetGameConfig().tutorial_infinity_seeds;
                return earnsSeeds ? game.prestigeTutorial : null;
            }
            return model.infinitySeeds > 0 ? game.endPrestigeTutorial : null;
        }

        /// <summary>Asks the player once to rate the game, when the money earned reaches the game's app_review_total_money, outside the tutorials and the popups.</summary>
        private void AskForReview()
        {
            if (model.totalMoneyEarned < _gameStaticModel.GetGameConfig().app_review_total_money || _userModel.isTutorialRunning
                || _menuController.PeekTopPopup() != null || PlayerPrefsX.GetBool(KEY_REVIEW_ASKED))
            {
                return;
            }
            PlayerPrefsX.SetBool(KEY_REVIEW_ASKED, true);
            _menuProvider.GetMenuNow<ReviewPopup>("ReviewPopup").Show();
        }

        /// <summary>The plants the built crops hold, raised by the researches.</summary>
        public void RefreshMaxPlants(FarmModel farmModel)
        {
            double maxPlants = 0;
            foreach (int level in farmModel.dynamicModel.cropLevels)
            {
                if (level >= 0)
                {
                    maxPlants += farmModel.GetMaxPlants(level);
                }
            }
            farmModel.maxPlants = Math.Floor(maxPlants * (1f + farmModel.maxPlantsMultiplier));
        }

        /// <summary>The fruits a minute the vehicles carry, raised by the researches.</summary>
        public void RefreshVehicleCapacity(FarmModel farmModel)
        {
            double capacity = 0;
            foreach (int level in farmModel.dynamicModel.vehicleLevels)
            {
                if (level >= 0)
                {
                    capacity += farmModel.GetVehicleMaxFruits(level);
                }
            }
            farmModel.vehicleCapacity = Math.Floor(capacity * (1f + farmModel.vehicleCapacityMultiplier));
        }

        /// <summary>Applies the farm's and the premium researches of one type to what they raise.</summary>
        public void RefreshResearch(FarmModel farmModel, ResearchStaticModel.eResearchType type)
        {
            ApplyResearch(farmModel, type);
            RefreshDerived(farmModel);
        }

        private void ApplyResearch(FarmModel farmModel, ResearchStaticModel.eResearchType type)
        {
            float value = ResearchValue(farmModel, type);
            switch (type)
            {
                case ResearchStaticModel.eResearchType.FRUITS_MULT: farmModel.fruitsMultiplier = value; break;
                case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT:
                case ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT_IT:
                    farmModel.fruitValueMultiplier = ResearchValue(farmModel, ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT)
                                                     + ResearchValue(farmModel, ResearchStaticModel.eResearchType.FRUIT_VALUE_MULT_IT);
                    break;
                case ResearchStaticModel.eResearchType.MAX_PLANTS_MULT: farmModel.maxPlantsMultiplier = value; break;
                case ResearchStaticModel.eResearchType.PLANTS_PER_MIN: farmModel.plantsIncreasePerMin = value; break;
                case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_MULT: farmModel.plantsIncreasePerMinMultiplier = value; break;
                case ResearchStaticModel.eResearchType.PLANTS_PER_MIN_NOT_PLAYING_MULT: farmModel.plantsIncreasePerMinMultiplierNotPlaying = value; break;
                case ResearchStaticModel.eResearchType.TAP_VALUE_MULT_INCREASE: farmModel.tapValueMultiplierIncrease = value; break;
                case ResearchStaticModel.eResearchType.MAX_TAP_VALUE_MULT_INCREASE: farmModel.maxTapValueMultiplierIncrease = value; break;
                case ResearchStaticModel.eResearchType.RESISTANCE_REGEN_MULT: farmModel.resistanceRegenMultiplier = value; break;
                case ResearchStaticModel.eResearchType.MAX_RESISTANCE_INCREASE: farmModel.maxResistanceIncrease = value; break;
                case ResearchStaticModel.eResearchType.VEHICLE_CAPACITY_MULT: farmModel.vehicleCapacityMultiplier = value; break;
                case ResearchStaticModel.eResearchType.MAX_VEHICLES_INCREASE: farmModel.maxVehiclesIncrease = (int)value; break;
                case ResearchStaticModel.eResearchType.BUILDING_COST_MULT: farmModel.buildingCostMultiplier = value; break;
                case ResearchStaticModel.eResearchType.VEHICLE_COST_MULT: farmModel.vehicleCostMultiplier = value; break;
                case ResearchStaticModel.eResearchType.RESEARCH_COST_MULT: farmModel.researchCostMultiplier = value; break;
                case ResearchStaticModel.eResearchType.HOLD_PLANTS: model.holdPlants = (int)value; break;
                case ResearchStaticModel.eResearchType.MULTI_FARM_TAP: model.multiFarmTap = value > 0; break;
                case ResearchStaticModel.eResearchType.CROW_REWARD_BONUS: model.crowRewardBonusMultiplier = value; break;
                case ResearchStaticModel.eResearchType.VIDEO_POWER_UP_TIME: model.videoPowerUpTimeIncrease = (int)value; break;
                case ResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP_TIME: model.maxVideoPowerUpTimeIncrease = (int)value; break;
                case ResearchStaticModel.eResearchType.SILO_DURATION: model.siloDurationIncrease = value; break;
            }
        }

        /// <summary>
        /// Buys levels of a farm's research with money: refused at its top level, while its tier is
        /// locked (the farm has fewer research levels than the tier needs) or with too little money.
        /// </summary>
        public bool UpgradeResearch(FarmModel farmModel, ResearchModel research, int levels)
        {
            if (levels <= 0 || research.level + levels > research.staticModel.max_level || IsTierLocked(farmModel, research))
            {
                return false;
            }
            double price = GetResearchPrice(farmModel, research, levels);
            if (model.currentMoney < price)
            {
                return false;
            }
            model.currentMoney -= price;
            research.level += levels;
            RefreshResearch(farmModel, research.type);
            _gameController.IncreaseQuestProgress(LocalQuestModel.eType.RESEARCH_AMOUNT, levels);
            _gameController.RefreshQuestProgress();
            _gameController.RefreshAchievementProgress(LocalQuestModel.eType.FARM_TIER);
            return true;
        }

        /// <summary>The price of the next levels of a farm's research, with the farm's research discount.</summary>
        public double GetResearchPrice(FarmModel farmModel, ResearchModel research, int levels)
        {
            int priceIndex = research.tier == -1 ? 0 : farmModel.staticModel.type_index;
            int level = research.level;
            double price = 0;
            for (int i = 0; i < levels; i++)
            {
                research.level = level + i;
                price += research.GetPrice(priceIndex);
            }
            research.level = level;
            return price - price * farmModel.researchCostMultiplier;
        }

        /// <summary>Whether the farm has too few research levels for the research's tier.</summary>
        public bool IsTierLocked(FarmModel farmModel, ResearchModel research)
        {
            ResearchTierStaticModel tier = GetResearchTier(research.tier);
            return tier != null && farmModel.researchLevelsCount < tier.required_researches;
        }

        public ResearchTierStaticModel GetResearchTier(int tier)
        {
            foreach (ResearchTierStaticModel tierModel in _gameStaticModel.researchTiers.Values)
            {
                if (tierModel.id == tier)
                {
                    return tierModel;
                }
            }
            return null;
        }

        /// <summary>Works out everything of a farm again: its researches, then what follows from them and from its crops, vehicles and level.</summary>
        private void RefreshFarm(FarmModel farmModel)
        {
            foreach (ResearchStaticModel.eResearchType type in Enum.GetValues(typeof(ResearchStaticModel.eResearchType)))
            {
                ApplyResearch(farmModel, type);
            }
            RefreshDerived(farmModel);
        }

        private void RefreshDerived(FarmModel farmModel)
        {
            FarmStaticModel farm = farmModel.staticModel;
            int levels = 0;
            foreach (ResearchModel research in farmModel.researches)
            {
                if (research.tier != -1)
                {
                    levels += research.level;
                }
            }
            farmModel.researchLevelsCount = levels;
            farmModel.fruitValue = farmModel.GetFruitValueMultiplier(farmModel.dynamicModel.level) * (1f + farmModel.fruitValueMultiplier);
            farmModel.maxResistance = farm.max_farmer_resistance + (int)farmModel.maxResistanceIncrease;
            farmModel.resistanceRegen = farm.farmer_resistance_regen_time > 0
                ? farmModel.maxResistance / farm.farmer_resistance_regen_time * (1f + farmModel.resistanceRegenMultiplier)
                : 0f;
            farmModel.maxTapValueMult = Math.Max(1f, farm.tap_bonus + farmModel.maxTapValueMultiplierIncrease);
            farmModel.tapValueMultiplier = Math.Min(Math.Max(1f, farmModel.tapValueMultiplier), farmModel.maxTapValueMult);
            farmModel.resistance = Math.Min(farmModel.resistance, farmModel.maxResistance);
            RefreshMaxPlants(farmModel);
            RefreshVehicleCapacity(farmModel);
        }

        private float ResearchValue(FarmModel farmModel, ResearchStaticModel.eResearchType type)
        {
            float value = 0;
            foreach (ResearchModel research in farmModel.researches)
            {
                if (research.type == type)
                {
                    value += research.GetBonusValue();
                }
            }
            foreach (ResearchModel research in model.premiumResearches)
            {
                if (research.type == type)
                {
                    value += research.GetBonusValue();
                }
            }
            return value;
        }

        /// <summary>The cats rest once the taps stop for resistance_regen_wait seconds: resistance comes back and the tap bonus falls by tap_bonus_decay a second.</summary>
        private void UpdateTap(FarmModel farmModel, float deltaTime)
        {
            if (farmModel.lastClickTimeLeft > 0)
            {
                farmModel.lastClickTimeLeft = Math.Max(0f, farmModel.lastClickTimeLeft - deltaTime);
                return;
            }
            farmModel.resistance = Math.Min(farmModel.maxResistance, farmModel.resistance + farmModel.resistanceRegen * deltaTime);
            farmModel.tapValueMultiplier = Math.Max(1f, farmModel.tapValueMultiplier - farmModel.staticModel.tap_bonus_decay * deltaTime);
        }
    }
}
