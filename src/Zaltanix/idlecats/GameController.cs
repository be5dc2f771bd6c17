/*
 * Runs an idle-game session in a Unity scene. Enable chooses between the remote and the local
 * save, builds a GameModel from it, and switches on the injected farm, character, drone, music and
 * select systems, which Update then ticks every frame while isEnabled is true and isDebugPaused is
 * false. Quest and challenge state lives on model: RefreshQuestProgress recomputes it from farm
 * and research data, and SetQuestProgress and IncreaseQuestProgress raise it, refreshing the main
 * menu's quest button when the goal is first crossed. Evolution, prestige and arcane transitions
 * run as coroutines that clear isEnabled, block input and selection, and restore both at their
 * end. Each coroutine handle is kept in a field so that a new call of the same sequence, or
 * Disable, stops the running one. Achievements are unlocked from the same farm data through
 * RefreshAchievementProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using zaltanix.component;
using Zaltanix.Core.Game.Base.Settings;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using System;
using System.Diagnostics.CodeAnalysis;
using Zaltanix.Core.Scripts;
using Zaltanix.Frameworks.Quests.Warehouses;
using DG.Tweening;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Utils;
using Zenject;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Services.Controllers;
using zaltanix.ui;

namespace zaltanix.idlecats {
    [SuppressMessage("ReSharper", "InvalidXmlDocComment")]
    public class GameController : MonoBehaviour {
        [Inject] private CharacterSystem _characterSystem;
        [Inject] private kernel.RestartManager _restartManager;
        [Inject] private MapSystem _mapSystem;
        [Inject] private zaltanix.idlecats.SelectSystem _selectSystem;
        [Inject] private SaveSystem _saveSystem;
        [Inject] private zaltanix.coreserver.controllers.ServerTimeController _serverTimeController;
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private zaltanix.input.FilteredInputModule _inputModule;
        [Inject] private DroneSystem _droneSystem;
        [Inject] private MusicSystem _musicSystem;
        [Inject] private QuestsGroupsWarehouse _questsGroupsWarehouse;
        /// <summary>
        /// Resolved by Zenject as the same FarmSystem type as the public farmSystem property. The
        /// code below uses the two interchangeably; for example, Enable calls farmSystem.Enable but
        /// _farmSystem.UpdateTutorialStatus.
        /// </summary>
        [Inject] private FarmSystem _farmSystem;

        /// <summary>
        /// Gates Update, FixedUpdate and OnApplicationPause. Stop, Disable and each transition
        /// coroutine clear it, and the coroutines set it back to true as their last step.
        /// </summary>
        public bool isEnabled { get; private set; }
        /// <summary>
        /// Only Update checks this flag, so offline money on resume is still added while it is set.
        /// Enable resets it to false.
        /// </summary>
        public bool isDebugPaused { get; set; }
        /// <summary>
        /// LoadSaveModel replaces this with a new instance, so anything holding the previous
        /// GameModel does not see later changes.
        /// </summary>
        public GameModel model { get; private set; }

        public Material greyscaleUiMaterial;

        /// <summary>
        /// IsSomeTutorialEnabled reads isRunning on all five of these fields, so each of them must
        /// be assigned.
        /// </summary>
        public IdleCatsTutorialController mainTutorial;
        public IdleCatsTutorialController discoverTutorial;
        public IdleCatsTutorialController evolveTutorial;
        public IdleCatsTutorialController prestigeTutorial;
        public IdleCatsTutorialController endPrestigeTutorial;
    
        /// <summary>
        /// Found by GameObject name in Enable and set to null in Disable. The transition coroutines
        /// dereference it when they start, so they must only be started while the controller is
        /// enabled.
        /// </summary>
        public MapController mapController { get; private set; }
        [Inject] public FarmSystem farmSystem { get; private set; }
        [Inject] public GameStaticModel gameStaticModel { get; private set; }
        /// <summary>
        /// Both "localplayer" bindings are read directly. For example, LoadSaveModel takes premium
        /// research levels from gameDynamicModel rather than from the save.
        /// </summary>
        [Inject(Id = "localplayer")]
        public GameDynamicModel gameDynamicModel { get; private set; }
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.user.UserModel userModel { get; private set; }      
        [Inject] public zaltanix.json.JsonSystem jsonSystem { get; private set; }
        [Inject] protected IAchievementSystem AchievementsSystem { get; private set; }

        /// <summary>
        /// Handle of the last started sequence of each kind. Only the matching Stop method sets it
        /// back to null, so after the sequence finishes it can still refer to a completed
        /// coroutine.
        /// </summary>
        private Coroutine _doShowEvolutionLoadingCoroutine;
        private Coroutine _doShowPrestigeLoadingCoroutine;
        private Coroutine _doShowArcaneLoadingCoroutine;
        
        private MainMenu _mainMenu;
        private QuestGroup _questGroup;
        private QuestGroup _challengesGroup;
        /// <summary>
        /// Pooled arrow transforms handed out by ShowTutorialArrow. HideTutorialArrows returns all
        /// of them to the pool and empties the list.
        /// </summary>
        private List<Transform> _tutorialArrows = new List<Transform>();

        /// <summary>
        /// Initialisation order matters: the quest groups, the main menu and the enabled systems
        /// must exist before LoadSaveModel, and the character, map and select systems start only
        /// after the model and its farms have been built.
        /// </summary>
        public void Enable() {
            isEnabled = true;
            isDebugPaused = false;
            
            // Looked up before the save is loaded, because LoadSaveModel calls SetNewQuest, which
            // reads _questGroup.ActiveQuests and would throw if the field were still null.
            _questGroup = _questsGroupsWarehouse.Find("DEFAULT_QUEST");
            _challengesGroup = _questsGroupsWarehouse.Find("CHALLENGES");
            
            // GameObject.Find returns null when no active object has this name, and GetComponent
            // would then throw, so the scene must contain the MapController object before Enable
            // runs.
            mapController = GameObject.Find("MapController").GetComponent<MapController>();
            mapController.cameraMovementController.UICamera = DoozyUI.UIManager.GetUICamera;
            
            // Cached before loading so that SetQuestProgress, which LoadSaveModel reaches through
            // RefreshQuestProgress, can refresh the quest button when a loaded quest already meets
            // its goal.
            _mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
                        
            // These systems are enabled before LoadSaveModel, which adds every loaded farm to
            // farmSystem through AddModel.
            farmSystem.Enable();
            _droneSystem.Enable();
            _musicSystem.Enable();
                        
            // lastSaveModel is the candidate that IsRemoteSaveBetter treats as remote. Only one of
            // the two saves is loaded; the other is discarded.
            var lastSaveModel = _saveSystem.lastSaveModel;
            var localSaveModel = _saveSystem.LoadLocalSave();
            var shouldLoadRemoteSave = IsRemoteSaveBetter(lastSaveModel, localSaveModel);
            if (shouldLoadRemoteSave) {
                LoadSaveModel(lastSaveModel);
            }
            else {
                LoadSaveModel(localSaveModel);
            }
            
            // These start after the farm models exist, so they see the loaded farms rather than an
            // empty farm system.
            _characterSystem.Enable();
            _mapSystem.RefreshMap();
            _selectSystem.Enable();

            // SaveSystem receives its back-references only after loading, pointing at this
            // controller and at the model it now holds.
            _saveSystem.gameController = this;
            _saveSystem.farmSystem = farmSystem;
            
            _farmSystem.UpdateTutorialStatus();
            
            NewClientsController.instance.RefreshUnderground(_farmSystem);
            NewClientsController.instance.RefreshLandingAreasCars(_farmSystem, this);
        }

        /// <summary>
        /// Unlike Disable, this only pauses ticking. Systems, mapController, cached quest groups
        /// and any running transition coroutine are left untouched.
        /// </summary>
        public void Stop() {
            isEnabled = false;
        }

        /// <summary>
        /// Stops the evolution, prestige and arcane sequences so their coroutines cannot later set
        /// isEnabled back to true or touch the cleared mapController.
        /// </summary>
        public void Disable() 
        {
            // Guarded because Disable can run when Enable never ran, or a second time after
            // mapController has already been cleared.
            if (mapController != null) {
                mapController.targetCropFx.Stop();
                mapController.targetCropFx.Clear();
            }
            mapController = null;
            _mainMenu = null;
            isEnabled = false;
            
            _questGroup = null;
            _challengesGroup = null;
            
            // Returns clickableObject to null, the same value each transition coroutine restores
            // at its end, and removes any tutorial arrows still shown.
            _inputModule.clickableObject = null;
            HideTutorialArrows();
            
            _selectSystem.Disable();
            _farmSystem.Disable();
            
            // A stopped sequence never reaches its closing steps: Unfilter, Unmute, the camera's
            // OnEnable and hiding its loading screen. Those steps run here only insofar as
            // isEnabled and clickableObject were already reset above.
            StopShowEvolutionLoading();
            StopShowPrestigeLoading();
            StopShowArcaneLoading();
        }

        void Update() {
            if (!isEnabled || isDebugPaused)
                return;

            // Every system gets the same frame delta, in a fixed order. Nothing advances while a
            // transition coroutine has cleared isEnabled, so farms do not progress during an
            // evolution, prestige or arcane animation.
            var dt = Time.deltaTime;

            // kernel update
            farmSystem.UpdateSystem(dt);
            _characterSystem.UpdateSystem(dt);
            _droneSystem.UpdateSystem(dt);
            _musicSystem.UpdateSystem(dt);
            
            _selectSystem.UpdateSystem(dt);
        }

        void FixedUpdate() 
        {
            if (!isEnabled) {
                return;
            }
        }
    
        void OnApplicationPause(bool paused) 
        {
            if (!isEnabled) {
                return;
            }
        
            // On resume only, the offline interval runs from model.timestamp to the current server
            // time. Both values are captured now, before the coroutine's delay.
            if (!paused) {
                var serverTimestamp = _serverTimeController.GetServerTimestamp();
                var saveTimestamp = model.timestamp;
                StartCoroutine(WaitAndAddMoney(saveTimestamp, serverTimestamp));
            }
        }

        private IEnumerator WaitAndAddMoney(int saveTimestamp, int serverTimestamp) {
            // Waits briefly after resume. Because the timestamps were passed in, the delay does
            // not change the interval being paid for.
            yield return new WaitForSeconds(0.1f);
            // if restart, exit
            if (_restartManager.didRestart) {
                // If a restart happened during the wait, no money is added, so the model about to
                // be discarded is not credited.
                yield break;
            }
            // bonus money while not here
            var moneyEarned = farmSystem.CalculateSilosMoneyEarned(saveTimestamp, serverTimestamp);

            // The amount comes entirely from CalculateSilosMoneyEarned for the captured interval.
            // For example, with saveTimestamp 1000 and serverTimestamp 4600, the silos are asked
            // for what 3600 timestamp units would earn.
            model.AddMoney(moneyEarned);
        }
        
        /// <summary>
        /// Takes a quest only when the group reports active quests and has a non-empty quest list;
        /// otherwise it clears the quest and falls through to SetNewChallenge.
        /// </summary>
        public void SetNewQuest() {
            if (_questGroup.ActiveQuests > 0 && _questGroup.Data.quests != null && _questGroup.Data.quests.Length > 0) {
                // Always the first id in the group's list. For a list ["a", "b"], quest "a" is
                // chosen regardless of what was played before.
                var firstQuestId = _questGroup.Data.quests[0];
                var quest = _questGroup.Quests[firstQuestId];
                model.currentQuest = quest;
                var localQuestModel = new LocalQuestModel();
                model.currentLocalQuest = localQuestModel;
                localQuestModel.id = quest.Id;
                localQuestModel.templateId = quest.Template.id;
                localQuestModel.serializedType = quest.Template.goal_parameter[0];
                // The type is parsed from the template's first goal parameter with the ToEnum
                // extension. It must be set before RefreshQuestProgress, which switches on it.
                localQuestModel.type = localQuestModel.serializedType.ToEnum<LocalQuestModel.eType>();
                RefreshQuestProgress();
                // A quest and a challenge are never active together: picking a quest clears the
                // challenge.
                model.currentChallenge = null;
                model.currentLocalChallenge = null;
            } else {
                // With no quest available, the current quest is cleared before SetNewChallenge
                // looks for a challenge.
                model.currentLocalQuest = null;
                model.currentQuest = null;
                SetNewChallenge();
            }
        }

        /// <summary>
        /// Walks the challenge group in list order and activates the first challenge whose group
        /// has not been recorded yet and whose farm levels all match; otherwise it clears the
        /// current challenge.
        /// </summary>
        public void SetNewChallenge() {
            for (var i = 0; i < _challengesGroup.Data.quests.Length; i++) {
                var questId = _challengesGroup.Data.quests[i];
                var quest = _challengesGroup.Quests[questId];
                var questTemplate = quest.Template;
                // currentLocalChallenges is keyed by template group_id, so only one challenge per
                // group is ever offered.
                if (model.currentLocalChallenges.ContainsKey(questTemplate.group_id)) continue;

                var levelsMatch = true;
                // local_goal_values is read in pairs. The even entry j is the exact level required
                // of farm j / 2, and the odd entries are not read here. For values [3, x, 1, y],
                // farm 0 must be at level 3 and farm 1 at level 1, and a higher level does not
                // match either.
                for (var j = 0; j < questTemplate.local_goal_values.Length; j += 2) {
                    var farmIndex = j / 2;
                    var requiredLevel = (int)questTemplate.local_goal_values[j];
                    var farmModel = _farmSystem.GetModel(farmIndex);
                    if (farmModel == null || farmModel.dynamicModel.level != requiredLevel) {
                        levelsMatch = false;
                        break;
                    }
                }

                // An empty local_goal_values leaves levelsMatch true, so such a challenge matches
                // as soon as its group is unrecorded. A farm index with no model never matches.
                if (levelsMatch) {
                    model.currentChallenge = quest;
                    var localQuestModel = new LocalQuestModel();
                    model.currentLocalChallenge = localQuestModel;
                    localQuestModel.id = quest.Id;
                    localQuestModel.serializedType = quest.Template.goal_parameter[0];
                    localQuestModel.type = localQuestModel.serializedType.ToEnum<LocalQuestModel.eType>();
                    localQuestModel.tier = quest.Template.group_tier;
                    return;
                }
            }
            // Reached only when no challenge matched, leaving neither a quest nor a challenge set
            // if SetNewQuest sent control here.
            model.currentChallenge = null;
            model.currentLocalChallenge = null;
        }

        /// <summary>
        /// Builds the game model from a save model
        /// </summary>
        void LoadSaveModel( SaveModel saveModel ) {
            // Builds a fresh GameModel, copies the saved scalars onto it, rebuilds the premium
            // researches and every farm, restores or picks a quest, and refreshes achievements.
            // farmSystem must therefore be enabled and _questGroup set before this runs.
            model = new GameModel();
            
            // initial silos
            model.currentMoney = saveModel.money;
            model.silos = new SilosModel();
            model.silos.silos = saveModel.silos;
            
            // initial temporal resources
            model.infinitySeeds = saveModel.infinitySeeds;

            // initial stats
            model.totalMoneyEarned = saveModel.totalMoneyEarned;
            
            // video power up
            model.finishVideoPowerUpTimestamp = saveModel.finishVideoPowerUpTimestamp;
            model.videoPrizeToCollect = saveModel.videoPrizeToCollect;

            // other
            model.timestamp = saveModel.timestamp;
            model.tutorialProgress = saveModel.tutorialProgress;

            // quest
            model.currentLocalQuest = saveModel.currentQuest;
            
            // boosters
            model.boosterEndTimestamps = saveModel.boosterEndTimestamps;

            // challenges
            model.currentLocalChallenges = saveModel.currentLocalChallenges;

            // load premium researches
            foreach (var researchKey in gameStaticModel.PremiumResearches) {

                // Premium research levels come from gameDynamicModel, not from the save. Any
                // research missing there gets a new dynamic model with only its templateId set.
                var researchStaticModel = gameStaticModel.GetPremiumResearch(researchKey);
                ResearchDynamicModel researchDynamicModel;
                if (gameDynamicModel.premiumResearches.ContainsKey(researchStaticModel.id)) {
                    researchDynamicModel = gameDynamicModel.premiumResearches[researchStaticModel.id];
                }
                else {
                    researchDynamicModel = new ResearchDynamicModel();
                    researchDynamicModel.templateId = researchStaticModel.id;
                }

                var researchModel = new ResearchModel(researchDynamicModel, researchStaticModel);

                model.premiumResearches.Add(researchModel);
            }

            // load farms
            for (var i = 0; i < saveModel.farms.Length; ++i) {
                var farmSaved = saveModel.farms[i];

                // load farm model
                var farmDynamicModel = new FarmDynamicModel();
                
                // The farm's position in saveModel.farms is both its id and its static type index,
                // so the saved array order decides which farm type each entry becomes.
                farmDynamicModel.id = i;
                farmDynamicModel.level = farmSaved.level;
                farmDynamicModel.plants = farmSaved.plants;

                for (var j = 0; j < farmSaved.cropLevels.Length; ++j) {
                    var cropLevel = farmSaved.cropLevels[j];

                    farmDynamicModel.cropLevels.Add(cropLevel);
                }
                for (var j = 0; j < farmSaved.vehicleLevels.Length; ++j) {
                    var vehicleLevel = farmSaved.vehicleLevels[j];

                    farmDynamicModel.vehicleLevels.Add(vehicleLevel);
                }

                var farmStaticModel = gameStaticModel.GetFarmByTypeIndex(i);
                farmDynamicModel.templateId = farmStaticModel.id;
				
				var farmModel = new FarmModel(farmDynamicModel, farmStaticModel);
                farmModel.fruitLevelDiscovered = farmSaved.fruitLevelDiscovered;

                // One plant-mode entry per saved crop level, each starting at -2, keeping
                // cropPlantModes the same length as cropLevels.
                for (var j = 0; j < farmSaved.cropLevels.Length; ++j) {
                    farmModel.cropPlantModes.Add(-2);
                }

                // load global researches
                foreach (var research in gameStaticModel.Researches) {
                    var researchStaticModel = gameStaticModel.GetResearch(research);
                    var researchDynamicModel = new ResearchDynamicModel();
                    researchDynamicModel.templateId = researchStaticModel.id;
                    if (farmSaved.researchLevels != null && farmSaved.researchLevels.ContainsKey(researchStaticModel.id)) {
                        researchDynamicModel.level = farmSaved.researchLevels[researchStaticModel.id];
                    }

                    var researchModel = new ResearchModel(researchDynamicModel, researchStaticModel);

                    farmModel.researches.Add(researchModel);
                }

                farmSystem.AddModel(farmModel);
                // Resistance is not saved, so every loaded farm starts at its maxResistance, read
                // after the model is fully built and added.
                farmModel.resistance = farmModel.maxResistance;
            }

            // Three outcomes. With no saved quest, a new one is picked. A saved quest whose id is
            // still in the group's list is resumed with its saved progress. Any other saved quest,
            // or a lookup that returns null, is replaced through SetNewQuest.
            if (model.currentLocalQuest == null) {
                // no current quest: get some random
                SetNewQuest();
            } else if (_questGroup != null
                       && _questGroup.Data.quests != null
                       && Array.Exists(_questGroup.Data.quests, element => element == model.currentLocalQuest.id)) {
                // The saved quest keeps its progressValue. Only the enum type is rebuilt from
                // serializedType before progress is recomputed, since SetQuestProgress can only
                // raise it.
                var quest = _questGroup.Quests[model.currentLocalQuest.id];
                if (quest != null) {
                    model.currentQuest = quest;
                    model.currentLocalQuest.type =
                        model.currentLocalQuest.serializedType.ToEnum<LocalQuestModel.eType>();
                    RefreshQuestProgress();
                } else {
                    SetNewQuest();
                }
            }
            else {
                // saved one not present: get some random
                SetNewQuest();
            }

            // Casts each integer from 0 to 17 to the quest type and refreshes its achievements, so
            // thresholds already met in the loaded save are unlocked at load.
            for (var achievementTypeIndex = 0; achievementTypeIndex < 18; achievementTypeIndex++) {
                var type = (LocalQuestModel.eType)achievementTypeIndex;
                RefreshAchievementProgress(type);
            }
        }

        /// <summary>
        /// Copies levels from gameDynamicModel onto the matching premium researches. Researches
        /// with no entry there keep their current level.
        /// </summary>
        public void RefreshPremiumResearches() {
            foreach (var research in model.premiumResearches) {
                if (gameDynamicModel.premiumResearches.ContainsKey(research.templateId)) {
                    research.level = gameDynamicModel.premiumResearches[research.templateId].level;
                }
            }
        }
        
        /// <summary>
        /// Adds the video bonus time to finishVideoPowerUpTimestamp
        /// </summary>
        public void AddVideoPowerUp() {
            // An expired power-up restarts from now, while an active one is extended. For example,
            // with now = 1000, bonus = 300 and max = 600, a finish of 900 becomes 1300, and a
            // finish of 1500 becomes 1800 and is then capped to 1600.
            var currentTimestamp = _serverTimeController.GetServerTimestamp();
            if (model.finishVideoPowerUpTimestamp < currentTimestamp) {
                model.finishVideoPowerUpTimestamp = 
                    currentTimestamp + GetVideoBonusDuration();
            } else {
                model.finishVideoPowerUpTimestamp 
                    += GetVideoBonusDuration();
            }

            // The cap is measured from now, so stacked videos can never push the end more than
            // GetMaxVideoPowerUpDuration past the current server time.
            if (model.finishVideoPowerUpTimestamp > currentTimestamp + GetMaxVideoPowerUpDuration()) {
                model.finishVideoPowerUpTimestamp 
                    = currentTimestamp + GetMaxVideoPowerUpDuration();
            }
        }

        /// <summary>
        /// The configured base plus the model's upgrade increase. The same pattern applies to the
        /// maximum duration and to the silo duration below.
        /// </summary>
        public int GetVideoBonusDuration() {
            var gameConfigStaticModel = gameStaticModel.GetGameConfig();
            return gameConfigStaticModel.video_power_up_duration + model.videoPowerUpTimeIncrease;
        }
        
        public int GetMaxVideoPowerUpDuration() {
            var gameConfigStaticModel = gameStaticModel.GetGameConfig();
            return gameConfigStaticModel.max_video_power_up_duration + model.maxVideoPowerUpTimeIncrease;
        }

        public float GetSiloDuration() {
            var gameConfigStaticModel = gameStaticModel.GetGameConfig();
            return gameConfigStaticModel.silo_duration + model.siloDurationIncrease;
        }
        
        /// <summary>
        /// Scales with the silo count. With silo_duration 3600, no increase and 3 silos, this gives
        /// 10800. DoPrestige resets the count to 1.
        /// </summary>
        public float GetTotalSilosDuration() {
            return GetSiloDuration() * model.silos.silos;
        }

        /// <summary>
        /// Stops any running evolution sequence first, so only one can run and its handle is the
        /// one kept.
        /// </summary>
        public void ShowEvolutionLoading(FarmModel farmModel) {
            StopShowEvolutionLoading();
            _doShowEvolutionLoadingCoroutine = StartCoroutine(DoShowEvolutionLoading(farmModel));
        }
        
        private void StopShowEvolutionLoading() {
            if (_doShowEvolutionLoadingCoroutine != null) {
                StopCoroutine(_doShowEvolutionLoadingCoroutine);
                _doShowEvolutionLoadingCoroutine = null;
            }
        }

        /// <summary>
        /// Evolution cut-scene of about 8.7 seconds: a 0.5 s camera move, 4 s of charge effect, 1.2
        /// s of explosion, 0.5 s before the map rebuild, then 2.5 s before control is restored.
        /// </summary>
        private IEnumerator DoShowEvolutionLoading(FarmModel farmModel) {
            // Records whether music was playing, so a player who had muted music is not unmuted at
            // the end.
            bool shouldUnmuteMusic = !_musicSystem.IsMute(AudioSystem.ECategory.Music);
            _musicSystem.Mute(AudioSystem.ECategory.Music);
            
            isEnabled = false;
            // Set to a fixed non-null string together with the select filter for the whole
            // sequence. Both are reset at the end, and Disable also resets clickableObject.
            _inputModule.clickableObject = "dsgagdfsgdfsgdfsgdfsgdfsg";
            _selectSystem.Filter(SelectController.eType.INVALID, 0);
            
            // mapController.farms is indexed by the farm's static type_index. The lookup needs
            // mapController, so this must not start after Disable.
            var mapFarmModel = mapController.farms[farmModel.staticModel.type_index];
            var laboratoryTransform = mapFarmModel.laboratoryTransform;

            var cameraMovementController = mapController.cameraMovementController;
            cameraMovementController.OnDisable();
            // Normal camera control is switched off while the tween moves the camera to the
            // laboratory in 0.5 s. The zoom is snapped to 1 and then tweened to 0.9 over the 4 s
            // charge.
            cameraMovementController.MoveTween(laboratoryTransform.position, 0.5f, true);
            
            var cameraZoomController = cameraMovementController.cameraZoom;
            cameraZoomController.ApplyZoom(1f);
            yield return new WaitForSeconds(0.5f);
            cameraZoomController.ZoomTween(0.9f, 4f);

            var fx = GameObjectPool.instance.getObject("FX_ChargeEvolution").GetComponent<PooledParticle>();
            fx.SetParentTransform(laboratoryTransform);
            fx.effect.Play();
            
            _musicSystem.PlayUISound("ui_evolution_animation");

            yield return new WaitForSeconds(4f);
            fx.effect.Stop();
            
            fx = GameObjectPool.instance.getObject("FX_EvolutionFarmExplosion").GetComponent<PooledParticle>();
            fx.SetParentTransform(laboratoryTransform);
            fx.effect.Play();
                        
            yield return new WaitForSeconds(1.2f);
            // The loading screen is shown and filled before the map farm is rebuilt, so the
            // rebuild happens behind it.
            var evolutionLoadingScreen = _menuProvider.GetMenuNow<EvolutionLoadingScreen>("EvolutionLoadingScreen");
            evolutionLoadingScreen.SetFarmModel(farmModel);
            evolutionLoadingScreen.Show();
            
            _musicSystem.PlayUISound("ui_evolution_completed_jingle");
            
            yield return new WaitForSeconds(0.5f);
            // The farm's map objects are cleared and recreated, and its plant bar widget is
            // rebound. The widget is found by type_index in a freshly looked-up MainMenu.
            _mapSystem.ClearMapFarm(farmModel);
            _mapSystem.RefreshMapFarm(farmModel);
            var mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            var plantBarWidget = mainMenu.plantBarWidgets[farmModel.staticModel.type_index];
            plantBarWidget.SetFarmModel(farmModel);
            
            yield return new WaitForSeconds(2.5f);
            
            // Restoration mirrors the start: select filter, isEnabled, input, camera control,
            // screen, and music only if it had been playing.
            _selectSystem.Unfilter();
            

            isEnabled = true;
            _inputModule.clickableObject = null;
            cameraMovementController.OnEnable();
            evolutionLoadingScreen.Hide();

            if (shouldUnmuteMusic) {
                _musicSystem.Unmute(AudioSystem.ECategory.Music);
            }
        }

        /// <summary>
        /// The model is changed before any animation runs: seeds are added, lifetime money is
        /// zeroed, every farm goes back to level 0 and is reset, and silos drop to 1.
        /// </summary>
        public void DoPrestige(double infinitySeedsEarned, bool isNewFarm) {
            // add infinity seeds
            var oldInfinitySeeds = model.infinitySeeds;
            model.infinitySeeds += infinitySeedsEarned;
            model.totalMoneyEarned = 0;

            // Evolution level reset
            for (int farmIndex = 0; farmIndex < farmSystem.modelManager.models.Count; farmIndex++) {
                var farm = farmSystem.modelManager.models[farmIndex];
                farm.dynamicModel.level = 0;
                farmSystem.ResetFarm(farm);
            }
            
            model.silos.silos = 1;

            // The seed quest is updated before the reset. ResetQuestProgress leaves INFINITY_SEEDS
            // progress alone, so this new value survives.
            SetQuestProgress(LocalQuestModel.eType.INFINITY_SEEDS, model.infinitySeeds);
            ResetQuestProgress();

            // The achievement progress is cast to int, so fractional seeds are truncated: 2.7
            // earned counts as 2.
            AchievementsSystem.AddProgress("IAT_AC_4", (int)infinitySeedsEarned);

            // With no quest active, a challenge is picked now, because the farm levels it matches
            // against were all just reset.
            if (model.currentQuest == null) {
                SetNewChallenge();
            }
            
            // Saved before the animation starts, so the prestige is persisted even if the sequence
            // is later stopped.
            _saveSystem.Save();
            
            ShowPrestigeLoading(infinitySeedsEarned, oldInfinitySeeds, isNewFarm);
        }

        /// <summary>
        /// Called after prestige. Quests already at or above their goal keep their progress, so a
        /// completed quest is not undone.
        /// </summary>
        public void ResetQuestProgress() {
            var localQuestModel = model.currentLocalQuest;
            if (localQuestModel == null) {
                return;
            }
            var quest = _questGroup.Quests[localQuestModel.id];
            var questTemplate = quest.Template;
            // For example, with goal 100 and progress 100, the method returns here; with progress
            // 40, it continues to the switch.
            if (localQuestModel.progressValue >= questTemplate.local_goal_values[0]) {
                return;
            }
            switch (localQuestModel.type) {
                case LocalQuestModel.eType.FARM_PLANTS:
                case LocalQuestModel.eType.MONEY_SECOND:
                case LocalQuestModel.eType.TOMATO_EVOLUTION:
                case LocalQuestModel.eType.TRANSPORT_CAPACITY:
                case LocalQuestModel.eType.FARM_TIER:
                case LocalQuestModel.eType.LIFETIME_MONEY:
                case LocalQuestModel.eType.BANANA_EVOLUTION:
                case LocalQuestModel.eType.CASH_MONEY: {
                    // Run-bound types keep their best value in highestProgressValue, restart from
                    // 0, and are recomputed from the reset farms. With progress 40 and a previous
                    // highest of 55, highest stays 55, progress becomes 0, and then it is raised
                    // to the value recomputed from the reset farms.
                    localQuestModel.highestProgressValue = Math.Max(localQuestModel.highestProgressValue, localQuestModel.progressValue);
                    localQuestModel.progressValue = 0;
                    RefreshQuestProgress();
                    break;
                }

                // Cumulative types and every unlisted type, through default, keep their progress
                // across prestige.
                case LocalQuestModel.eType.RESEARCH_AMOUNT:
                case LocalQuestModel.eType.BIRD_CATCH_1:
                case LocalQuestModel.eType.EPIC_AMOUNT:
                case LocalQuestModel.eType.UNLOCK_BANANA_FARM:
                case LocalQuestModel.eType.INFINITY_SEEDS: {
                    break;
                }

                default: {
                    break;
                }
            }
        }

        /// <summary>
        /// Stops any running prestige sequence before starting the new one.
        /// </summary>
        private void ShowPrestigeLoading(double infinitySeedsEarned, double oldInfinitySeeds, bool isNewFarm) {
            StopShowPrestigeLoading();
            _doShowPrestigeLoadingCoroutine = StartCoroutine(DoShowPrestigeLoading(infinitySeedsEarned, oldInfinitySeeds, isNewFarm));
        }
        
        private void StopShowPrestigeLoading() {
            if (_doShowPrestigeLoadingCoroutine != null) {
                StopCoroutine(_doShowPrestigeLoadingCoroutine);
                _doShowPrestigeLoadingCoroutine = null;
            }
        }
        
        /// <summary>
        /// Prestige cut-scene of about 7.5 seconds: 5 s on the loading screen, a 1 s count-up tween
        /// that is not awaited while the map is rebuilt, then 2.5 s before control is restored.
        /// </summary>
        private IEnumerator DoShowPrestigeLoading(double infinitySeedsEarned, double oldInfinitySeeds, bool isNewFarm) {
            bool shouldUnmuteMusic = !_musicSystem.IsMute(AudioSystem.ECategory.Music);
            _musicSystem.Mute(AudioSystem.ECategory.Music);
            
            _musicSystem.PlayUISound("ui_prestige_animation");
            isEnabled = false;
            _inputModule.clickableObject = "dsgagdfsgdfsgdfsgdfsgdfsg";    
            _selectSystem.Filter(SelectController.eType.INVALID, 0);
            
            var cameraMovementController = mapController.cameraMovementController;
            cameraMovementController.OnDisable();

            var prestigeLoadingScreen = _menuProvider.GetMenuNow<PrestigeLoadingScreen>("PrestigeLoadingScreen");
            prestigeLoadingScreen.SetTotalSeeds(oldInfinitySeeds);
            prestigeLoadingScreen.SetSeedsEarned(infinitySeedsEarned);
            prestigeLoadingScreen.Show();
            prestigeLoadingScreen.ShowUiCanvasGroup();

            // The map still shows the pre-prestige farms during these 5 s; they are rebuilt only
            // after the wait.
            yield return new WaitForSeconds(5f);
            
            double animInfinitySeedsEarned = 0;
            // Moves the earned seeds into the total over 1 s. With old 100 and earned 40, at
            // mid-tween the screen shows total 120 and earned 20.
            DOTween.To(() => animInfinitySeedsEarned, x => {
                    animInfinitySeedsEarned = x;
                    prestigeLoadingScreen.SetTotalSeeds(oldInfinitySeeds + animInfinitySeedsEarned);
                    prestigeLoadingScreen.SetSeedsEarned(infinitySeedsEarned - animInfinitySeedsEarned);
                },
                infinitySeedsEarned, 1f);
            _musicSystem.PlayUISound("ui_prestige_sum");

            // Every farm's map objects and plant bar widget are rebuilt for the reset model. The
            // widget index here is farmIndex, which matches type_index because LoadSaveModel
            // assigns farm types by array position.
            NewClientsController.instance.ClearAll();
            var mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            for (int farmIndex = 0; farmIndex < farmSystem.modelManager.models.Count; farmIndex++) {
                var farm = farmSystem.modelManager.models[farmIndex];
                _mapSystem.ClearMapFarm(farm);
                _mapSystem.RefreshMapFarm(farm);

                var plantBarWidget = mainMenu.plantBarWidgets[farmIndex];
                plantBarWidget.SetFarmModel(farm);
            }
            // The as-cast yields null unless _farmSystem is an AirportSystem, and the next line
            // would then throw, so this sequence requires that concrete type.
            var airportSystem = (_farmSystem as Zaltanix.Airport.AirportSystem);
            airportSystem.LandingAreas.Refresh();
            
            _mapSystem.ClearMapSilos();

            // The newly built farm is taken as the last model in the manager. With its type_index
            // 1 and four static farms, a build warning is shown for index 2; for the last farm
            // type, no warning is shown.
            if (isNewFarm) {
                var newFarm = farmSystem.modelManager.models[farmSystem.modelManager.models.Count - 1];
                _mapSystem.RefreshMapRoads(newFarm);

                if (newFarm.staticModel.type_index + 1 < gameStaticModel.farms.Count) {
                    _mapSystem.ShowBuildFarmWarning(newFarm.staticModel.type_index + 1);
                }

                mainMenu.RefreshPlantBarWidgets();
            }


            // Restoration is the same as at the end of the evolution sequence.
            yield return new WaitForSeconds(2.5f);
            
            _selectSystem.Unfilter();
            

            isEnabled = true;
            _inputModule.clickableObject = null;
            cameraMovementController.OnEnable();
            prestigeLoadingScreen.Hide();

            if (shouldUnmuteMusic) {
                _musicSystem.Unmute(AudioSystem.ECategory.Music);
            }
        }

        /// <summary>
        /// Stops any running arcane sequence before starting the new one.
        /// </summary>
        public void ShowArcaneLoading(double arcaneSeedsEarned, double oldArcaneSeeds) {
            StopShowArcaneLoading();
            _doShowArcaneLoadingCoroutine = StartCoroutine(DoShowArcaneLoading(arcaneSeedsEarned, oldArcaneSeeds));
        }
        
        private void StopShowArcaneLoading() {
            if (_doShowArcaneLoadingCoroutine != null) {
                StopCoroutine(_doShowArcaneLoadingCoroutine);
                _doShowArcaneLoadingCoroutine = null;
            }
        }
        
        /// <summary>
        /// Arcane cut-scene of about 11 seconds built from UI particles out of WidgetPool. It only
        /// displays the values passed in; no model field is changed here.
        /// </summary>
        private IEnumerator DoShowArcaneLoading(double arcaneSeedsEarned, double oldArcaneSeeds) {
            bool shouldUnmuteMusic = !_musicSystem.IsMute(AudioSystem.ECategory.Music);
            _musicSystem.Mute(AudioSystem.ECategory.Music);
            
            _musicSystem.PlayUISound("ui_arcane_animation");
            isEnabled = false;
            _inputModule.clickableObject = "dsgagdfsgdfsgdfsgdfsgdfsg";
            _selectSystem.Filter(SelectController.eType.INVALID, 0);
            
            var cameraMovementController = mapController.cameraMovementController;
            cameraMovementController.OnDisable();
            
            // The galaxy effect runs for the whole sequence and is stopped just before control is
            // restored.
            var galaxyFx = WidgetPool.instance.getObject("FX_Galaxy").GetComponent<UIPooledParticle>();
            galaxyFx.effect.Play();
            
            var arcaneLoadingScreen = _menuProvider.GetMenuNow<ArcaneLoadingScreen>("ArcaneLoadingScreen");
            arcaneLoadingScreen.SetTotalSeeds(oldArcaneSeeds);
            arcaneLoadingScreen.SetSeedsEarned(arcaneSeedsEarned);
            arcaneLoadingScreen.Show();
            
            yield return new WaitForSeconds(1f);
            
            var goldenHoleFx = WidgetPool.instance.getObject("FX_GoldenHole").GetComponent<UIPooledParticle>();
            goldenHoleFx.effect.Play();
            
            yield return new WaitForSeconds(1f);
            
            var arcaneSeedFx = WidgetPool.instance.getObject("FX_ArcaneSeed").GetComponent<UIPooledParticle>();
            arcaneSeedFx.effect.Play();

            // The golden-hole and seed effects run together for 6 s before the end effect and the
            // screen's UI group appear.
            yield return new WaitForSeconds(6f);
            
            goldenHoleFx.effect.Stop();
            goldenHoleFx.effect.Clear();
            arcaneSeedFx.effect.Stop();
            
            var fx = WidgetPool.instance.getObject("FX_ArcaneEnd").GetComponent<UIPooledParticle>();
            fx.effect.Play();
            
            arcaneLoadingScreen.ShowUiCanvasGroup();

            yield return new WaitForSeconds(1f);
            
            var mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
            
            double animArcaneSeedsEarned = 0;
            // Same 1 s count-up as in the prestige sequence, moving the earned arcane seeds into
            // the displayed total.
            DOTween.To(() => animArcaneSeedsEarned, x => {
                    animArcaneSeedsEarned = x;
                    arcaneLoadingScreen.SetTotalSeeds(oldArcaneSeeds + animArcaneSeedsEarned);
                    arcaneLoadingScreen.SetSeedsEarned(arcaneSeedsEarned - animArcaneSeedsEarned);
                },
                arcaneSeedsEarned, 1f);
            _musicSystem.PlayUISound("ui_prestige_sum");

            yield return new WaitForSeconds(1f);
            
            fx = WidgetPool.instance.getObject("FX_TotalInfinity").GetComponent<UIPooledParticle>();
            fx.effect.Play();
            
            yield return new WaitForSeconds(1f);

            // Restoration is the same as in the other two sequences.
            galaxyFx.effect.Stop();
            
            _selectSystem.Unfilter();
            

            isEnabled = true;
            _inputModule.clickableObject = null;
            cameraMovementController.OnEnable();
            arcaneLoadingScreen.Hide();
            
            if (shouldUnmuteMusic) {
                _musicSystem.Unmute(AudioSystem.ECategory.Music);
            }
        }

        /// <summary>
        /// Each arrow is taken from the pool by prefab name, positioned, and recorded so
        /// HideTutorialArrows can return it.
        /// </summary>
        public void ShowTutorialArrow(Vector3 position) {
            var arrow = GameObjectPool.instance.getObject("ob_flecha").transform;
            arrow.position = position;
            _tutorialArrows.Add(arrow);
        }

        public void HideTutorialArrows() {
            for (int arrowIndex = 0; arrowIndex < _tutorialArrows.Count; arrowIndex++) {
                var arrow = _tutorialArrows[arrowIndex];
                GameObjectPool.instance.unloadObject(arrow.gameObject, true);
            }
            // Cleared after unloading, so a second call does not return the same arrows to the
            // pool again.
            _tutorialArrows.Clear();
        }

        /// <summary>
        /// Only raises progress, and only for the active quest of the given type. A call for
        /// another type, with no quest, or with a value that is not higher than the current one
        /// does nothing.
        /// </summary>
        public void SetQuestProgress(LocalQuestModel.eType questType, double newValue) {
            var localQuestModel = model.currentLocalQuest;
            var quest = model.currentQuest;
            if (localQuestModel == null || localQuestModel.type != questType || quest == null) {
                return;
            }
            var goalValue = quest.Template.local_goal_values[0];
            // For example, with goal 100 and progress 120, a new value of 90 is ignored, so
            // recomputation after a reset or a drop can never lower progress.
            if (newValue <= localQuestModel.progressValue) {
                // nothing new
                return;
            }

            var oldProgressValue = localQuestModel.progressValue;
            localQuestModel.progressValue = newValue;
            // The button refreshes only on the call that crosses the goal. Going from 80 to 120
            // triggers it, but a later move from 120 to 150 does not.
            if (localQuestModel.progressValue >= goalValue
                && oldProgressValue < goalValue
                && _mainMenu != null) {
                _mainMenu.RefreshQuestButton();
            }
        }

        /// <summary>
        /// Adds to progress instead of replacing it, with the same type filter and goal-crossing
        /// check as SetQuestProgress. Unlike that method, any addedValue is applied, so a negative
        /// one lowers progress.
        /// </summary>
        public void IncreaseQuestProgress(LocalQuestModel.eType questType, double addedValue = 1) {
            var localQuestModel = model.currentLocalQuest;
            var quest = model.currentQuest;
            if (localQuestModel == null || localQuestModel.type != questType || quest == null) {
                return;
            }
            var oldProgressValue = localQuestModel.progressValue;
            localQuestModel.progressValue += addedValue;
            var goalValue = quest.Template.local_goal_values[0];
            if (localQuestModel.progressValue >= goalValue && oldProgressValue < goalValue) {
                _mainMenu.RefreshQuestButton();
            }
        }
        
        /// <summary>
        /// Recomputes the active quest's value from current game state for its type and passes it
        /// to SetQuestProgress, so a lower recomputed value leaves progress unchanged.
        /// </summary>
        public void RefreshQuestProgress() {
            var localQuestModel = model.currentLocalQuest;
            if (localQuestModel == null) {
                return;
            }
            switch (localQuestModel.type) {
                // Uses the single farm with the most plants, not the sum. Farms with 12, 30 and 7
                // plants give 30.
                case LocalQuestModel.eType.FARM_PLANTS: {
                    double farmPlants = 0;
                    for (int farmIndex = 0; farmIndex < _farmSystem.modelManager.models.Count; farmIndex++) {
                        var farmModel = _farmSystem.modelManager.models[farmIndex];
                        var plants = farmModel.plants;
                        if (plants > farmPlants) {
                            farmPlants = plants;
                        }
                    }
                    SetQuestProgress(LocalQuestModel.eType.FARM_PLANTS, farmPlants);
                    break;
                }

                // Types with an empty case are not recomputed here; only direct SetQuestProgress
                // or IncreaseQuestProgress calls move them.
                case LocalQuestModel.eType.RESEARCH_AMOUNT:
                case LocalQuestModel.eType.MONEY_SECOND: {
                    break;
                }

                // Fixed farm indices are used: 0 for tomato, 1 for banana, 2 for coconut and 3 for
                // watermelon. A missing farm model leaves progress untouched.
                case LocalQuestModel.eType.TOMATO_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(0);
                    
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.TOMATO_EVOLUTION, farmModel.dynamicModel.level);
                    }
                    break;
                }

                case LocalQuestModel.eType.BIRD_CATCH_1: {
                    break;
                }

                case LocalQuestModel.eType.TRANSPORT_CAPACITY: {
                    double transportCapacity = 0;
                    for (int farmIndex = 0; farmIndex < _farmSystem.modelManager.models.Count; farmIndex++) {
                        var farmModel = _farmSystem.modelManager.models[farmIndex];
                        var capacity = farmModel.vehicleCapacity;
                        if (capacity > transportCapacity) {
                            transportCapacity = capacity;
                        }
                    }
                    SetQuestProgress(LocalQuestModel.eType.TRANSPORT_CAPACITY, transportCapacity);
                    break;
                }

                // The goal value doubles as the research tier being measured. Each farm's
                // completion is the sum of its levels over the sum of its max levels in that tier,
                // and the best farm's ratio is scaled by the goal.
                case LocalQuestModel.eType.FARM_TIER: {
                    var quest = model.currentQuest;
                    if (quest != null) {
                        var goalValue = quest.Template.local_goal_values[0];
                        var tier = (int)goalValue;

                        double maxFarmPercent = 0;
                        for (int farmIndex = 0; farmIndex < _farmSystem.modelManager.models.Count; farmIndex++) {
                            var farmModel = _farmSystem.modelManager.models[farmIndex];
                            var maxFarmLevels = 0;
                            var farmLevels = 0;
                            for (int researchIndex = 0; researchIndex < farmModel.researches.Count; researchIndex++) {
                                var research = farmModel.researches[researchIndex];
                                if (research.tier == tier) {
                                    maxFarmLevels += research.staticModel.max_level;
                                    farmLevels += research.level;
                                }
                            }

                            // For goal 3 and tier-3 researches with max levels 10 and 5 at levels
                            // 4 and 2, the ratio is 6/15 = 0.4, giving progress 1.2. The goal of 3
                            // is reached only when one farm has maxed all of that tier.
                            var farmPercent = (float)farmLevels / (float)maxFarmLevels;
                            if (farmPercent > maxFarmPercent) {
                                maxFarmPercent = farmPercent;
                            }
                        }

                        SetQuestProgress(LocalQuestModel.eType.FARM_TIER, maxFarmPercent * goalValue);
                    }
                    break;
                }

                // Sums the levels of every premium research.
                case LocalQuestModel.eType.EPIC_AMOUNT: {
                    var epicLevel = 0;
                    for (int researchIndex = 0; researchIndex < model.premiumResearches.Count; researchIndex++) {
                        var research = model.premiumResearches[researchIndex];
                        epicLevel += research.level;
                    }
                    SetQuestProgress(LocalQuestModel.eType.EPIC_AMOUNT, epicLevel);
                    break;
                }

                case LocalQuestModel.eType.LIFETIME_MONEY: {
                    SetQuestProgress(LocalQuestModel.eType.LIFETIME_MONEY, model.totalMoneyEarned);
                    break;
                }

                // Unlock quests report 1 as soon as a farm model exists at that index, which meets
                // a goal of 1.
                case LocalQuestModel.eType.UNLOCK_BANANA_FARM: {
                    var farmModel = _farmSystem.GetModel(1);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.UNLOCK_BANANA_FARM, 1);
                    }
                    break;
                }
                    
                case LocalQuestModel.eType.BANANA_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(1);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.BANANA_EVOLUTION, farmModel.dynamicModel.level);
                    }
                    break;
                }

                case LocalQuestModel.eType.CASH_MONEY: {
                    break;
                }
                case LocalQuestModel.eType.INFINITY_SEEDS: {
                    SetQuestProgress(LocalQuestModel.eType.INFINITY_SEEDS, model.infinitySeeds);
                    break;
                }
                case LocalQuestModel.eType.COCONUT_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(2);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.COCONUT_EVOLUTION, farmModel.dynamicModel.level);
                    }
                    break;
                }
                case LocalQuestModel.eType.UNLOCK_COCONUT_FARM: {
                    var farmModel = _farmSystem.GetModel(2);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.UNLOCK_COCONUT_FARM, 1);
                    }
                    break;
                }
                case LocalQuestModel.eType.WATERMELON_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(3);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.WATERMELON_EVOLUTION, farmModel.dynamicModel.level);
                    }
                    break;
                }
                case LocalQuestModel.eType.UNLOCK_WATERMELON_FARM: {
                    var farmModel = _farmSystem.GetModel(3);
                    if (farmModel != null) {
                        SetQuestProgress(LocalQuestModel.eType.UNLOCK_WATERMELON_FARM, 1);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Unlocks every achievement whose threshold is met for the given type. Apart from
        /// UnlockTomatoAchievement, each path checks IsUnlocked before Unlock, so repeated
        /// refreshes are harmless.
        /// </summary>
        public void RefreshAchievementProgress(LocalQuestModel.eType type) {
            switch (type) {
                case LocalQuestModel.eType.FARM_PLANTS: {
                    double farmPlants = 0;
                    for (int farmIndex = 0; farmIndex < _farmSystem.modelManager.models.Count; farmIndex++) {
                        var farmModel = _farmSystem.modelManager.models[farmIndex];
                        var plants = farmModel.plants;
                        if (plants > farmPlants) {
                            farmPlants = plants;
                        }
                    }
                    // achievement_farm_plants and achievement_farm_plants_ids are parallel arrays.
                    // Each reached threshold unlocks its id at the same index, so passing several
                    // thresholds at once unlocks all of them.
                    for (int i = 0; i < FarmSystem.achievement_farm_plants.Length; i++) {
                        var achievementFarmPlants = FarmSystem.achievement_farm_plants[i];
                        if (farmPlants >= achievementFarmPlants) {
                            var achievementId = FarmSystem.achievement_farm_plants_ids[i];
                            if (!AchievementsSystem.IsUnlocked(achievementId)) {
                                AchievementsSystem.Unlock(achievementId);
                            }
                        }
                    }
                    break;
                }

                case LocalQuestModel.eType.RESEARCH_AMOUNT: {
                    break;
                }

                case LocalQuestModel.eType.TOMATO_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(0);
                    if (farmModel != null) {
                        UnlockTomatoAchievement(farmModel, farmModel.dynamicModel.level);
                    }
                    break;
                }

                case LocalQuestModel.eType.BIRD_CATCH_1: {
                    break;
                }

                case LocalQuestModel.eType.FARM_TIER: {
                    // The completed map is rewritten for each farm inside
                    // UnlockFarmTierAchievement. The already-achieved map is shared across farms
                    // so each tier's achievement is attempted at most once per call.
                    var areResearchTiersCompleted = new Dictionary<int, bool>();
                    var researchTiersCount = gameStaticModel.researchTiers.Count;
                    // Tiers are numbered from 1 to the tier count, matching the keys
                    // UnlockFarmTierAchievement reads.
                    var areResearchTiersAlreadyAchieved = new Dictionary<int, bool>();
                    for (int i = 1; i <= researchTiersCount; i++) {
                        areResearchTiersAlreadyAchieved[i] = false;
                    }
                    for (int farmIndex = 0; farmIndex < _farmSystem.modelManager.models.Count; farmIndex++) {
                        var farmModel = _farmSystem.modelManager.models[farmIndex];
                        UnlockFarmTierAchievement(farmModel, areResearchTiersCompleted, areResearchTiersAlreadyAchieved);
                    }
                    break;
                }

                case LocalQuestModel.eType.UNLOCK_BANANA_FARM: {
                    var farmModel = _farmSystem.GetModel(1);
                    if (farmModel != null) {
                    }
                    break;
                }
                    
                case LocalQuestModel.eType.BANANA_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(1);
                    if (farmModel != null) {
                        UnlockBananaAchievement(farmModel, farmModel.dynamicModel.level);
                    }
                    break;
                }

                // Compares the current cash, not lifetime earnings, against the parallel arrays
                // achievement_cash_money and achievement_cash_money_ids.
                case LocalQuestModel.eType.CASH_MONEY: {
                    var cash = model.currentMoney;
                    for (int i = 0; i < FarmSystem.achievement_cash_money.Length; i++) {
                        var achievementCashMoney = FarmSystem.achievement_cash_money[i];
                        if (cash >= achievementCashMoney) {
                            var achievementId = FarmSystem.achievement_cash_money_ids[i];
                            if (!AchievementsSystem.IsUnlocked(achievementId)) {
                                AchievementsSystem.Unlock(achievementId);
                            }
                        }
                    }
                    break;
                }
                case LocalQuestModel.eType.INFINITY_SEEDS: {
                    break;
                }
                case LocalQuestModel.eType.COCONUT_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(2);
                    // Reaching the last index of fruit_values counts as full evolution. With five
                    // fruit values, this means level 4 or higher.
                    if (farmModel != null && farmModel.dynamicModel.level >= farmModel.staticModel.fruit_values.Length - 1) {
                        UnlockFruitsAchievement();
                    }
                    break;
                }
                case LocalQuestModel.eType.UNLOCK_COCONUT_FARM: {
                    var farmModel = _farmSystem.GetModel(2);
                    if (farmModel != null) {
                    }
                    break;
                }
                case LocalQuestModel.eType.WATERMELON_EVOLUTION: {
                    var farmModel = _farmSystem.GetModel(3);
                    if (farmModel != null && farmModel.dynamicModel.level >= farmModel.staticModel.fruit_values.Length - 1) {
                        UnlockFruitsAchievement();
                    }
                    break;
                }
                case LocalQuestModel.eType.UNLOCK_WATERMELON_FARM: {
                    var farmModel = _farmSystem.GetModel(3);
                    if (farmModel != null) {
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Each threshold is checked independently, so a level unlocks every id at or below it:
        /// level 6 unlocks the ids for 1, 3 and 5. Unlock is called again on every refresh for all
        /// reached ids.
        /// </summary>
        private void UnlockTomatoAchievement(FarmModel farmModel, int level) {
            if (level >= 1) {
                AchievementsSystem.Unlock("IAT_AC_29");
            } 
            else if (level >= 2) { }
            if (level >= 3) {
                AchievementsSystem.Unlock("IAT_AC_30");
            } 
            else if (level >= 4) { }
            if (level >= 5) {
                AchievementsSystem.Unlock("IAT_AC_31");
            } 
            if (level >= 7) {
                AchievementsSystem.Unlock("IAT_AC_32");
            } 
            if (level >= 9) {
                AchievementsSystem.Unlock("IAT_AC_33");
            } 
            if (level >= 11) {
                AchievementsSystem.Unlock("IAT_AC_34");
            } 
            if (level >= 13) {
                AchievementsSystem.Unlock("IAT_AC_35");
            } 
            if (level >= 14) {
                AchievementsSystem.Unlock("IAT_AC_36");
            }
        }
        
        private void UnlockBananaAchievement(FarmModel farmModel, int level) {
        }

        private void UnlockFruitsAchievement() {
        }

        /// <summary>
        /// Works per farm. A tier counts as complete when none of the farm's researches in it is
        /// below max_level, so a tier with no researches in this farm counts as complete.
        /// </summary>
        public void UnlockFarmTierAchievement(FarmModel farmModel, Dictionary<int, bool> areResearchTiersCompleted, Dictionary<int, bool> areResearchTiersAlreadyAchieved) {
            var researchTiersCount = gameStaticModel.researchTiers.Count;
            // Every tier starts as completed, and any research below its max level then clears its
            // tier.
            for (int i = 1; i <= researchTiersCount; i++) {
                areResearchTiersCompleted[i] = true;
            }

            for (int researchIndex = 0; researchIndex < farmModel.researches.Count; researchIndex++) {
                var research = farmModel.researches[researchIndex];
                if (research.level < research.staticModel.max_level) {
                    // For three tiers where tier 1 is fully maxed and one tier-2 research is below
                    // max, tiers 1 and 3 stay true and tier 2 becomes false.
                    areResearchTiersCompleted[research.tier] = false;
                }
            }
            
            bool allResearchTiersCompleted = true;
            for (int i = 1; i <= researchTiersCount; i++) {
                if (areResearchTiersCompleted[i]) {
                    // A null map means every completed tier is attempted. A non-null map must
                    // already hold keys 1 to the tier count, as RefreshAchievementProgress
                    // prepares, and marks each tier so later farms in the same call skip it.
                    if (areResearchTiersAlreadyAchieved == null || !areResearchTiersAlreadyAchieved[i]) {
                        if (areResearchTiersAlreadyAchieved != null) {
                            areResearchTiersAlreadyAchieved[i] = true; 
                        }
                        var achievementId = Zaltanix.Airport.Achievements.AchievementsIds.SelectScienceAchievementId(i);
                        if (!AchievementsSystem.IsUnlocked(achievementId)) {
                            AchievementsSystem.Unlock(achievementId);
                        }
                    }
                }
                else {
                    allResearchTiersCompleted = false;
                }
            }

            // The overall achievement needs every tier complete on this single farm. Completing
            // tiers spread across different farms does not count.
            if (allResearchTiersCompleted) {
                if (!AchievementsSystem.IsUnlocked("IAT_AC_16")) {
                    AchievementsSystem.Unlock("IAT_AC_16");
                }
            }
        }


        /// <summary>
        /// True while any of the five tutorial controllers reports running.
        /// </summary>
        public bool IsSomeTutorialEnabled() {
            return mainTutorial.isRunning
                || discoverTutorial.isRunning
                || evolveTutorial.isRunning
                || prestigeTutorial.isRunning
                || endPrestigeTutorial.isRunning;
        }

        /// <summary>
        /// Tie-breaks in a fixed order: a missing save, then infinity seeds, farm count, farm
        /// levels from the last farm down to the first, and finally timestamp. An equal timestamp
        /// favours the remote save.
        /// </summary>
        private bool IsRemoteSaveBetter(SaveModel remoteSave, SaveModel localSave) {
            if (remoteSave == null) {
                Debug.Log($"NO REMOTE SAVE");
                return false;
            }
            if (localSave == null) {
                Debug.Log($"NO LOCAL SAVE");
                return true;
            }
            // Seeds decide first. A remote save with 60 seeds beats a local one with 50, whatever
            // their farms or timestamps.
            if (remoteSave.infinitySeeds > localSave.infinitySeeds) {
                Debug.Log($"REMOTE MORE INFINITY SEEDS");
                return true;
            }
            if (remoteSave.infinitySeeds < localSave.infinitySeeds) {
                Debug.Log($"LOCAL MORE INFINITY SEEDS");
                return false;
            }
            if (remoteSave.farms.Length > localSave.farms.Length) {
                Debug.Log($"REMOTE MORE FARMS");
                return true;
            }
            if (remoteSave.farms.Length < localSave.farms.Length) {
                Debug.Log($"LOCAL MORE FARMS");
                return false;
            }

            // Compared from the highest farm index down. With remote levels [5, 2, 1] and local
            // [3, 2, 1], indices 2 and 1 tie and index 0 picks the remote save.
            for (int farmIndex = remoteSave.farms.Length - 1; farmIndex >= 0; farmIndex--) {
                var remoteFarm = remoteSave.farms[farmIndex];
                var localFarm = localSave.farms[farmIndex];
                if (remoteFarm.level > localFarm.level) {
                    Debug.Log($"REMOTE HIGHER LEVEL FRUIT {farmIndex}");
                    return true;
                }

                if (remoteFarm.level < localFarm.level) {
                    Debug.Log($"LOCAL HIGHER LEVEL FRUIT {farmIndex}");
                    return false;
                }
            }

            // Only a strictly newer local save is kept at this point; equal timestamps load the
            // remote one.
            if (remoteSave.timestamp < localSave.timestamp) {
                Debug.Log($"LOCAL MORE RECENT");
                return false;
            }
            Debug.Log($"REMOVE MORE OR EQUALLY RECENT");
            return true;
        }
    }
}
