/*
 * Runs the login step. Once per install it deletes the saved model files; it then injects the
 * dynamic model, asks for geo-IP data, and registers or logs in through the user call controller.
 * Both geo-IP outcomes carry on, with null on failure. Success marks the user online, posts
 * LoginOkEvent and completes. Failure posts LoginErrorEvent and leaves the task uncompleted.
 * Static helpers build file paths and save the three models as JSON, and the private loaders read
 * them back from persistent storage or from Resources and mark the user offline.
 */
using System;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.json;
using zaltanix.kernel;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats {

  public class TaskIdleCatsLoginOrRegister : Task {
    [Inject] private IGameStaticModel _gameData;
    [Inject] private ICallUserController _callUserController;
    [Inject] private IMessageBusGlobalSubscriber _messageBus;
    [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
    [Inject] private GameSettings _gameSettings;
    [Inject] private DiContainer _zenject;
    [Inject] private CoreServerSettings _serverSettings;
    [Inject] private ICallGeoIp _callGeoIp;
    [Inject] private UserController _userController;
    [Inject] private IJsonSystem _jsonSystem;
    [Inject(Id = "localplayer")] private UserModel _userModel;
    [Inject] private ServerTimeController _serverTimeController;

    public const string USER_MODEL_FILE_NAME = "UserModel";
    public const string GAME_STATIC_MODEL_FILE_NAME = "GameStaticModel";
    public const string GAME_DYNAMIC_MODEL_FILE_NAME = "GameDynamicModel";

    public const string KEY_OFFLINE_DATA_REMOVED = "OfflineDataRemove";

    /// <summary>
    /// Stored under KEY_OFFLINE_DATA_REMOVED, so the one-time cleanup in DoStart holds across
    /// restarts.
    /// </summary>
    public bool offlineDataRemoved {
      get { return PlayerPrefsX.GetBool(KEY_OFFLINE_DATA_REMOVED); }
      set { PlayerPrefsX.SetBool(KEY_OFFLINE_DATA_REMOVED, value); }
    }

    //DATA SAVE PATHS

    public static string GetPersistentPath(string fileName) {
      // Files live under persistentDataPath/Data with a .bytes extension; save, load and removal
      // all use these names.
      return Application.persistentDataPath + "/Data/" + fileName + ".bytes";
    }

    public static string GetResourcesSavePath(string fileName) {
      // In the editor Application.dataPath is the Assets folder, so this points where
      // GetResourcesLoadPath can later load from.
      return Application.dataPath + "/Resources/Data/" + fileName + ".bytes";
    }

    public static string GetResourcesLoadPath(string fileName) {
      // Resources.Load takes a path relative to a Resources folder with no extension, which is why
      // .bytes is left off.
      return "Data/" + fileName;
    }

    protected override void DoStart() {
      if (!offlineDataRemoved) {
        // The flag is set first, and removal errors are caught and only logged, so the cleanup
        // runs at most once per install.
        offlineDataRemoved = true;
        RemoveOfflineData();
      }

      // Fills the dynamic model's [Inject] fields before login uses it.
      _zenject.Inject(_dynamicModel);

      // Success and failure both lead to AfterGeoIp, so login goes ahead even without geo data.
      _callGeoIp.Localize(result => {
        AfterGeoIp(result);
      }, () => {
        AfterGeoIp(null);
      });
    }

    private void AfterGeoIp(GeoIpResult result) {
      //VERIFICAR SI YA ESTABA LOGUEADO
      if (_gameData.LocalUserId == string.Empty && !_serverSettings.ForceUserId) { //primera vez
        DoRegister();
        return;
      }

      //ya estaba logueado se verifica login
      DoLogin();
    }

    protected void DoRegister() {
      _callUserController.Register(() => { //status
        //Ok
        _userModel.isOffline = false;
        _messageBus.Notify<LoginOkEvent>(new LoginOkEvent());
        // Complete runs only on success; the error callback posts an event and leaves the task
        // open.
        Complete();

        return;
      }, (result, errorCode) => { //error
        var log = new LoginErrorEvent(result, errorCode);
        _messageBus.Notify<LoginErrorEvent>(log);
        return;
      }, _callGeoIp.geoData);
    }

    protected void DoLogin() {
      _callUserController.Login(() => {
        _userModel.isOffline = false;
        _messageBus.Notify<LoginOkEvent>(new LoginOkEvent());
        Complete();
        return;
        //Login OK
      }, (result, errorCode) => {
        //Si el forcerUserId es true y el usuario no existe y también el forceRegister es true significa que esta corriendo SG y quiere hacer el register
        if (_serverSettings.ForceUserId && _serverSettings.ForceRegister) {
          // The fallback registration can fail too, and its error path posts LoginErrorEvent.
          DoRegister();
        } else {
          var log = new LoginErrorEvent(result, errorCode);
          _messageBus.Notify<LoginErrorEvent>(log);
        }
        return;
      }, _callGeoIp.geoData);
    }

    /// <summary>
    /// Writes the user, static and dynamic models to the persistent files that LoadLoginData reads
    /// back.
    /// </summary>
    public static void SaveLoginData(IJsonSystem jsonSystem, UserModel userModel, GameStaticModel gameStaticModel, GameDynamicModel gameDynamicModel) {
      //Guarda los jsons de forma directa, al terminar del login se cargan en task -> LoadLoginData
      //user
      var userData = jsonSystem.SerializeObject(userModel);
      string filePath = GetPersistentPath(USER_MODEL_FILE_NAME);
      IOUtil.SaveToFile(filePath, userData);

      //static
      var gameStaticData = jsonSystem.SerializeObject(gameStaticModel);
      filePath = GetPersistentPath(GAME_STATIC_MODEL_FILE_NAME);
      IOUtil.SaveToFile(filePath, gameStaticData);

      //dynamic
      var gameDynamicData = jsonSystem.SerializeObject(gameDynamicModel);
      filePath = GetPersistentPath(GAME_DYNAMIC_MODEL_FILE_NAME);
      IOUtil.SaveToFile(filePath, gameDynamicData);
    }

    private void LoadLoginData() {
      //Rellena los jsons guardados en el Task 
      //user
      string path = GetPersistentPath(USER_MODEL_FILE_NAME);
      string userSavedData = IOUtil.LoadStringFromFile(path);
      _jsonSystem.PopulateObject(userSavedData, _userModel);

      //static
      path = GetPersistentPath(GAME_STATIC_MODEL_FILE_NAME);
      string gameStaticSavedData = IOUtil.LoadStringFromFile(path);
      // The cast assumes the injected interface is the concrete GameStaticModel; any other
      // implementation throws InvalidCastException.
      _jsonSystem.PopulateObject(gameStaticSavedData, (GameStaticModel)_gameData);

      //dynamic
      path = GetPersistentPath(GAME_DYNAMIC_MODEL_FILE_NAME);
      string gameDynamicSavedData = IOUtil.LoadStringFromFile(path);
      _jsonSystem.PopulateObject(gameDynamicSavedData, (GameDynamicModel)_dynamicModel);

      InitOfflineData();
      _userController.Show(_userModel);
    }

    private void LoadRegisterData() {
      //user
      string filePath = GetResourcesLoadPath(USER_MODEL_FILE_NAME);
      string userData = Resources.Load<TextAsset>(filePath).text;
      _jsonSystem.PopulateObject(userData, _userModel);

      //static
      filePath = GetResourcesLoadPath(GAME_STATIC_MODEL_FILE_NAME);
      string gameStaticData = Resources.Load<TextAsset>(filePath).text;
      _jsonSystem.PopulateObject(gameStaticData, (GameStaticModel)_gameData);

      //dynamic
      filePath = GetResourcesLoadPath(GAME_DYNAMIC_MODEL_FILE_NAME);
      string gameDynamicData = Resources.Load<TextAsset>(filePath).text;
      _jsonSystem.PopulateObject(gameDynamicData, (GameDynamicModel)_dynamicModel);

      InitOfflineData();
      _userController.Show(_userModel);
    }

    /// <summary>
    /// Marks the session as offline, clears the per-session shown flags, and takes the server
    /// reference time from the device's UTC clock.
    /// </summary>
    private void InitOfflineData() {
      _userModel.wasMainTutorialShownThisSession = false;
      _userModel.wasSaleShownThisSession = false;
      _userModel.isOffline = true;
      _serverTimeController.ServerReferenceTime = DateTime.UtcNow.ToTimestamp();
    }

    /// <summary>
    /// Each file is removed inside its own try, so one failure does not stop the others.
    /// </summary>
    private void RemoveOfflineData() {
      try {
        string userModelFilePath = GetPersistentPath(USER_MODEL_FILE_NAME);
        IOUtil.RemoveFile(userModelFilePath);
      } catch (Exception) {
        Debug.Log("CAN'T REMOVE UserModel");
      }

      try {
        string gameStaticModelFilePath = GetPersistentPath(GAME_STATIC_MODEL_FILE_NAME);
        IOUtil.RemoveFile(gameStaticModelFilePath);
      } catch (Exception) {
        Debug.Log("CAN'T REMOVE GameStaticModel");
      }

      try {
        string gameDynamicModelFilePath = GetPersistentPath(GAME_DYNAMIC_MODEL_FILE_NAME);
        IOUtil.RemoveFile(gameDynamicModelFilePath);
      } catch (Exception) {
        Debug.Log("CAN'T REMOVE GameDynamicModel");
      }
    }
  }
}
