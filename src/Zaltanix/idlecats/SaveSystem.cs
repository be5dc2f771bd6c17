using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.controllers;

namespace zaltanix.idlecats
{
    /// <summary>
    /// Keeps the game's save (a SaveModel as JSON) on the device and on the server. The game is
    /// saved every AUTO_SAVE_INTERVAL seconds while it runs, when it goes to the background and
    /// when it quits; each save writes the device's file at once and sends it to the server when
    /// the player is online. Load and ServerLoad read the server's save (by its URL, or by a call)
    /// into lastSaveModel, which GameController weighs against the device's save.
    /// </summary>
    public class SaveSystem : MonoBehaviour
    {
        public const float AUTO_SAVE_INTERVAL = 30f;
        public const string SAVE_FILE_NAME = "Save";

        [Inject] private DiContainer _container;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject(Id = "localplayer")] private UserModel _userModel;

        private float _autoSaveTimeLeft = AUTO_SAVE_INTERVAL;

        /// <summary>The server's save, once Load or ServerLoad read it.</summary>
        public SaveModel lastSaveModel { get; private set; }

        public GameController gameController { get; set; }

        public FarmSystem farmSystem { get; set; }

        private static string LocalSavePath => Path.Combine(Application.persistentDataPath, "Data", SAVE_FILE_NAME + ".json");

        public bool IsLocalSaveAvailable()
        {
            return File.Exists(LocalSavePath);
        }

        /// <summary>The device's save, or null when there is none or it cannot be read.</summary>
        public SaveModel LoadLocalSave()
        {
            return Parse(IOUtil.LoadStringFromFile(LocalSavePath));
        }

        /// <summary>Where the server serves the player's save.</summary>
        public string GetLoadUrl()
        {
            return _serverSettings.serverUrl + "saves/" + _userModel.Id;
        }

        /// <summary>Downloads the server's save from its URL; fails with the request's error, or "JSON" when the text is no save.</summary>
        public void Load(Action<SaveModel> success, Action<string> failure)
        {
            UnityWebRequest request = new UnityWebRequest(GetLoadUrl(), "GET") { downloadHandler = new DownloadHandlerBuffer() };
            request.SendWebRequest().completed += operation =>
            {
                if (!string.IsNullOrEmpty(request.error))
                {
                    failure?.Invoke(request.error);
                    return;
                }
                SaveModel save = Parse(request.downloadHandler.text);
                if (save == null)
                {
                    failure?.Invoke("JSON");
                    return;
                }
                lastSaveModel = save;
                success?.Invoke(save);
            };
        }

        /// <summary>Asks the server for its save with a call; fails with the call's error code, ErrorDownloadingGameData when it holds none.</summary>
        public void ServerLoad(Action<SaveModel> success, Action<int> failure)
        {
            CallLoadData call = _container.Resolve<CallLoadData>();
            call.Call(reply =>
            {
                SaveModel save = Parse(call.data);
                if (save == null)
                {
                    failure?.Invoke(ErrorCodes.ErrorDownloadingGameData);
                    return;
                }
                lastSaveModel = save;
                success?.Invoke(save);
            }, reply => failure?.Invoke(reply.errorCode));
        }

        /// <summary>Saves the running game, stamped with the server's time (the game's time of its last save too).</summary>
        public void Save()
        {
            if (gameController == null || gameController.model == null || farmSystem == null || farmSystem.modelManager.models.Count == 0)
            {
                return;
            }
            GameModel model = gameController.model;
            model.timestamp = _serverTimeController.GetServerTimestamp();
            Save(CreateSaveModel(model, farmSystem.modelManager.models));
        }

        public void Save(SaveModel saveModel)
        {
            string json = JsonConvert.SerializeObject(saveModel);
            IOUtil.SaveToFile(LocalSavePath, json);
            _autoSaveTimeLeft = AUTO_SAVE_INTERVAL;
            if (_userModel.isOffline)
            {
                return;
            }
            CallSaveData call = _container.Resolve<CallSaveData>();
            call.data = json;
            call.Call(null, reply => Debug.LogWarning("SaveSystem: the server did not keep the save, error " + reply.errorCode));
        }

        /// <summary>The save of a game: its model's values, and each farm's level, plants, crops, vehicles, discovered fruit and research levels.</summary>
        public static SaveModel CreateSaveModel(GameModel model, IList<FarmModel> farms)
        {
            SaveModel save = new SaveModel
            {
                money = model.currentMoney,
                silos = model.silos.silos,
                infinitySeeds = model.infinitySeeds,
                totalMoneyEarned = model.totalMoneyEarned,
                finishVideoPowerUpTimestamp = model.finishVideoPowerUpTimestamp,
                videoPrizeToCollect = model.videoPrizeToCollect,
                timestamp = model.timestamp,
                tutorialProgress = new Dictionary<string, int>(model.tutorialProgress ?? new Dictionary<string, int>()),
                currentQuest = model.currentLocalQuest,
                boosterEndTimestamps = new Dictionary<BoosterStaticModel.eBoosterId, int>(model.boosterEndTimestamps ?? new Dictionary<BoosterStaticModel.eBoosterId, int>()),
                currentLocalChallenges = new Dictionary<int, LocalQuestModel>(model.currentLocalChallenges ?? new Dictionary<int, LocalQuestModel>()),
                farms = new SaveModel.FarmSaveModel[farms.Count],
            };
            for (int i = 0; i < farms.Count; i++)
            {
                FarmModel farm = farms[i];
                SaveModel.FarmSaveModel saved = new SaveModel.FarmSaveModel
                {
                    level = farm.dynamicModel.level,
                    plants = farm.plants,
                    cropLevels = farm.dynamicModel.cropLevels.ToArray(),
                    vehicleLevels = farm.dynamicModel.vehicleLevels.ToArray(),
                    fruitLevelDiscovered = farm.fruitLevelDiscovered,
                };
                foreach (ResearchModel research in farm.researches)
                {
                    saved.researchLevels[research.templateId] = research.level;
                }
                save.farms[i] = saved;
            }
            return save;
        }

        private void Update()
        {
            if (gameController == null || !gameController.isEnabled)
            {
                return;
            }
            _autoSaveTimeLeft -= Time.deltaTime;
            if (_autoSaveTimeLeft <= 0f)
            {
                Save();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        private static SaveModel Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                SaveModel save = JsonConvert.DeserializeObject<SaveModel>(json);
                return save?.farms == null ? null : save;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
