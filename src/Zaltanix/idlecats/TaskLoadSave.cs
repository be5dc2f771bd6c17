/*
 * Loads the player's save before the game starts. Offline players, and players whose user model
 * shows no server save time, skip loading; they only get a starter save if no local one exists.
 * Otherwise a load is tried. If it fails and there is no local save, a JSON error or a failed
 * server download creates a starter save. A connection error posts LoginErrorEvent and leaves the
 * task uncompleted.
 */
using zaltanix.coreserver;
using zaltanix.taskmanager;
using zaltanix.corebase.user;
using Zenject;
using UnityEngine;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.kernel;

namespace zaltanix.idlecats {
  public class TaskLoadSave : Task {
    [Inject] private SaveSystem _saveSystem;
    [Inject(Id = "localplayer")] private zaltanix.corebase.user.UserModel _userModel;
    [Inject] private IMessageBusGlobalSubscriber _messageBus;

    private void CreateStartSave() {
      SaveModel saveModel = SaveModel.CreateStarterSave();
      _saveSystem.Save(saveModel);
    }

    protected override void DoStart() {
      Debug.LogError("TaskLoadSave id: "+ _userModel.Id + ", loadUrl: " + _saveSystem.GetLoadUrl());

      // A data_saved_time of zero or less is treated as no server save yet.
      if (_userModel.data_saved_time <= 0 || _userModel.isOffline) {
        if (!_saveSystem.IsLocalSaveAvailable()) {
          Debug.LogError("TaskLoadSave INITIAL SAVE NO LOCAL");
          CreateStartSave();
        }
        Complete();
        return;
      }

      _saveSystem.Load(saveModel => {
        Debug.LogError("TaskLoadSave LOAD SUCCESS");
        Complete();
      }, error => {
        if (!_saveSystem.IsLocalSaveAvailable()) {
          if (error == "JSON") {
            Debug.LogError("TaskLoadSave LOAD FAIL NO LOCAL JSON ERROR");
            CreateStartSave();
            Complete();
          } else {
            Debug.LogError("TaskLoadSave LOAD FAIL NO LOCAL TRY SERVER LOAD");
            // With no local save and a non-JSON error, falls back to a direct server load.
            _saveSystem.ServerLoad(serverSaveModel => {
              Debug.LogError("TaskLoadSave SERVER LOAD SUCCESS");
              Complete();
            }, errorCode => {
              if (errorCode == ErrorCodes.ErrorDownloadingGameData) {
                Debug.LogError("TaskLoadSave SERVER LOAD FAIL CREATE SAVE");
                CreateStartSave();
                Complete();
              } else {
                Debug.LogError("TaskLoadSave SERVER LOAD FAIL CONNECTION ERROR");
                LoginErrorEvent log = new LoginErrorEvent(2, ErrorCodes.ConnectionError);
                Debug.LogError("errorCode: " + log.errorCode + ", userId: " + _userModel.Id);
                _messageBus.Notify<LoginErrorEvent>(log);
              }
            });
          }
        } else {
          Debug.LogError("TaskLoadSave LOAD FAIL LOCAL");
          // With a local save present, the failed load is ignored and the task completes.
          Complete();
        }
      });
    }
  }
}
