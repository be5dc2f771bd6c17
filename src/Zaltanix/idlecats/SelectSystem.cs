/*
 * Turns EasyTouch taps and held touches on the gameplay layer into game actions. Enable caches the
 * camera and layer mask and subscribes the three touch handlers. Disable drops the camera and
 * unsubscribes, so the handlers run only between the two calls. A single tap that is not over UI
 * raycasts into the world and dispatches on the hit SelectController's type, either to crop
 * planting or to one of several popups. A finger held on the same crop keeps adding plants at a
 * rate set by the model's holdPlants. Per-finger dictionaries track each held target and its
 * countdown, and UpdateSystem re-enables the camera after a crop tap has briefly disabled it.
 */
using System;
using System.Collections.Generic;
using zaltanix.corebase.user;
using zaltanix.ui;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;

namespace zaltanix.idlecats {
  public class SelectSystem {

    /// <summary>
    /// Shortest wait before a held finger adds its first plant, and the minimum gap between tap
    /// effects on one crop.
    /// </summary>
    private const float HOLD_TIME = 0.1f;
    /// <summary>
    /// Used as filterFarmTypeIndex, this value lets a filter match its type on any farm.
    /// </summary>
    private const int ALL_VALID_FARM_TYPE_INDEX = -1;
    /// <summary>
    /// Seconds that camera pan and zoom stay off after a single crop tap.
    /// </summary>
    private const float DISABLED_CAMERA_DURATION = 0.3f;

    [Inject] private GameController _gameController;
    [Inject] private MenuController _menuController;
    [Inject] private MenuProvider _menuProvider;
    [Inject] private FarmSystem _farmSystem;
    [Inject] private MusicSystem _musicSystem;
    [Inject(Id = "localplayer")] private UserModel _userModel;

    public SelectController.eType filterType {
      get { return _filterType; }
      set {
        _filterType = value;
      }
    }
    public int filterFarmTypeIndex { get; private set; }

    /// <summary>
    /// Keyed by EasyTouch finger index. Holds the SelectController that each finger first landed
    /// on; the entry is added on touch down and removed on touch up.
    /// </summary>
    private Dictionary<int, SelectController> _selectedControllers = new Dictionary<int, SelectController>();
    /// <summary>
    /// Per-finger countdown in seconds until the next held-touch plant. It only has a key for
    /// fingers whose first raycast hit something.
    /// </summary>
    private Dictionary<int, float> _selectedControllersTimeLeft = new Dictionary<int, float>();
    private LayerMask _layerMask;
    private Camera _gameCamera;
    private bool _listeningToEvents;
    private SelectController.eType _filterType = SelectController.eType.NONE;
    private float _disabledCameraTimeLeft;

    public void Enable() {
      // Bit mask with only the Gameplay layer set, so raycasts skip every other layer.
      _layerMask = 1 << LayerMask.NameToLayer("Gameplay");
      // Raycasts use the camera cached here until Enable runs again.
      _gameCamera = _gameController.mapController.cameraMovementController.CurrentCamera;
      _selectedControllers.Clear();
      _selectedControllersTimeLeft.Clear();
      _disabledCameraTimeLeft = 0;
      // SubscribeToEvents checks _listeningToEvents, so a second Enable does not attach the
      // handlers twice.
      SubscribeToEvents();
    }

    public void Disable() {
      _gameCamera = null;
      // Unsubscribes unconditionally; removing a delegate that is not attached has no effect.
      UnsubscribeToEvents();
    }

    public void UpdateSystem(float deltaTime) {
      // The old value is kept so the re-enable fires only on the update where the countdown
      // reaches zero, not on every update after it.
      float prevDisabledCameraTimeLeft = _disabledCameraTimeLeft;
      _disabledCameraTimeLeft = Mathf.Max(_disabledCameraTimeLeft - deltaTime, 0f);

      //Se termino el tiempo de "disabled camera"? Re-habilitar camera
      if (prevDisabledCameraTimeLeft > 0f && _disabledCameraTimeLeft <= 0f) {
        CameraMovementController cameraMovementController = _gameController.mapController.cameraMovementController;
        // Skipped while the tutorial runs. The countdown has already hit zero, so this check does
        // not fire again for that tap.
        if (!_userModel.isTutorialRunning) {
          cameraMovementController.OnEnable();
          cameraMovementController.cameraZoom.OnEnable();
        }
      }
    }

    /// <summary>
    /// Limits taps and holds to one controller type and one farm index; pass -1 to match any farm.
    /// </summary>
    public void Filter(SelectController.eType newType, int newFarmTypeIndex) {
      filterType = newType;
      filterFarmTypeIndex = newFarmTypeIndex;
    }

    /// <summary>
    /// Leaves filterFarmTypeIndex as it is, because it is ignored while the type is NONE.
    /// </summary>
    public void Unfilter() {
      filterType = SelectController.eType.NONE;
    }

    private bool IsPointerOverUiObject(Vector2 tapPosition) {
      //Check if tap is over any UIs
      PointerEventData eventData = new PointerEventData(EventSystem.current);
      eventData.position = new Vector2(tapPosition.x, tapPosition.y);
      List<RaycastResult> results = new List<RaycastResult>();
      EventSystem.current.RaycastAll(eventData, results);
      // True if any raycaster registered with the current EventSystem reports a hit at the point.
      return results.Count > 0;
    }

    private void SubscribeToEvents() {
      if (!_listeningToEvents) {
        EasyTouch.On_SimpleTap += HandleOn_SimpleTap;
        EasyTouch.On_TouchDown += HandleOn_TouchDown;
        EasyTouch.On_TouchUp += HandleOn_TouchUp;
        _listeningToEvents = true;
      }
    }

    /// <summary>
    /// NONE accepts everything, even a null controller. INVALID rejects everything. Any other type
    /// needs a non-null controller of that type whose farm index matches, or a filter index of -1.
    /// Example: a CROP filter with index 2 accepts a crop on farm 2 but not one on farm 0.
    /// </summary>
    private bool IsValidSelectController(SelectController selectController) {

      return (filterType == SelectController.eType.NONE) ||
                    (filterType != SelectController.eType.INVALID &&
                    selectController != null && selectController.type == filterType &&
                    (selectController.farmTypeIndex == filterFarmTypeIndex ||
                     filterFarmTypeIndex == ALL_VALID_FARM_TYPE_INDEX));
    }

    private void UnsubscribeToEvents() {
      EasyTouch.On_SimpleTap -= HandleOn_SimpleTap;
      EasyTouch.On_TouchDown -= HandleOn_TouchDown;
      EasyTouch.On_TouchUp -= HandleOn_TouchUp;
      _listeningToEvents = false;
    }

    /// <summary>
    /// Each call subtracts one frame's Time.deltaTime from the finger's countdown, and plants
    /// whenever the countdown runs out on the same crop.
    /// </summary>
    private void HandleOn_TouchDown(Gesture gesture) {
      if (_menuController.PeekTopPopup() != null) {
        return;
      }

      int holdPlants = _gameController.model.holdPlants;
      // A holdPlants of zero or less turns holding off, and it also guards the division below.
      if (holdPlants <= 0) {
        return;
      }

      int fingerIndex = gesture.fingerIndex;
      var clickPosition = gesture.position;
      var ray = _gameCamera.ScreenPointToRay(clickPosition);
      RaycastHit hit;
      if (Physics.Raycast(ray, out hit, float.MaxValue, (int)_layerMask)) {
        // Seconds between held plants: holdPlants 4 gives 0.25 s, which is four plants per second.
        float sleepTime = 1f / _gameController.model.holdPlants;

        var selectController = hit.collider.GetComponent<SelectController>();
        if (_selectedControllers.ContainsKey(fingerIndex)) {
          var prevSelectController = _selectedControllers[fingerIndex];
          if (selectController != null && prevSelectController == selectController) {
            _selectedControllersTimeLeft[fingerIndex] -= Time.deltaTime;
            // A loop, not an if, so a long frame adds every plant it owes. With sleepTime 0.25 and
            // the countdown at -0.6, it plants three times and ends at 0.15.
            while (_selectedControllersTimeLeft[fingerIndex] <= 0) {
              // Only crops react to holding. The countdown still advances for other types, so the
              // loop always ends.
              if (selectController.type == SelectController.eType.CROP && IsValidSelectController(selectController)) {
                // Passing isSingleTap false leaves the camera enabled during a hold.
                OnCropClick(selectController, false, hit.point);
              }
              _selectedControllersTimeLeft[fingerIndex] += sleepTime;
            }
          } else {
            // Moving onto another object, or onto a collider without a SelectController, keeps the
            // key but sets it to null. After that the finger no longer matches any controller until
            // it is lifted.
            _selectedControllers[fingerIndex] = null;
          }
        } else {
          // First contact only records the target; no plant is added until the countdown runs out.
          // With holdPlants 20, sleepTime is 0.05, so the first plant still waits HOLD_TIME, 0.1
          // s.
          _selectedControllers.Add(fingerIndex, selectController);
          _selectedControllersTimeLeft.Add(fingerIndex, Mathf.Max(HOLD_TIME, sleepTime));
        }
      } else {
        // A miss stores null even for a finger not yet tracked, so a touch that starts off every
        // collider never plants while held.
        _selectedControllers[fingerIndex] = null;
      }
    }

    private void HandleOn_TouchUp(Gesture gesture) {
      int fingerIndex = gesture.fingerIndex;
      // Clears both dictionaries so the finger's next press starts fresh.
      if (_selectedControllers.ContainsKey(fingerIndex)) {
        _selectedControllers.Remove(fingerIndex);
        _selectedControllersTimeLeft.Remove(fingerIndex);
      }
    }

    /// <summary>
    /// Taps are ignored while a popup is open or the point is over UI.
    /// </summary>
    private void HandleOn_SimpleTap(Gesture gesture) {
      if (_menuController.PeekTopPopup() != null) {
        return;
      }
      Vector3 clickPosition = gesture.position;
      if (IsPointerOverUiObject(clickPosition)) {
        return;
      }
      DoClick(clickPosition);
    }

    /// <summary>
    /// A tap that hits nothing on the Gameplay layer, or that fails the filter, does nothing.
    /// </summary>
    private void DoClick(Vector3 clickPosition) {
      var ray = _gameCamera.ScreenPointToRay(clickPosition);
      RaycastHit hit;
      if (Physics.Raycast(ray, out hit, float.MaxValue, (int)_layerMask)) {
        var selectController = hit.collider.GetComponent<SelectController>();
        if (IsValidSelectController(selectController)) {
          ClickSelectController(selectController, hit.point);
        }
      }
    }

    private void ClickSelectController(SelectController selectController, Vector3? clickPosition = null) {

      // A collider without a SelectController that gets past a NONE filter arrives here as null
      // and stops.
      if (selectController == null) return;

      switch (selectController.type) {
        case SelectController.eType.CROP:
          OnCropClick(selectController, true, clickPosition);
          break;
        case SelectController.eType.LABORATORY:
          OnLaboratoryClick(selectController);
          break;
        case SelectController.eType.SILO:
          OnSiloClick(selectController);
          break;
        case SelectController.eType.SHIPPING_DEPOT:
          OnShippingDepotClick(selectController);
          break;
        case SelectController.eType.CROP_HUT:
          OnCropHutClick(selectController);
          break;
        case SelectController.eType.BIRD:
          OnBirdClick(selectController);
          break;
        // Types not listed, including NONE and INVALID, do nothing.
        default:
          break;
      }
    }
    private Vector3 defaultVector = Vector3.zero;
    /// <summary>
    /// Time.time of the last tap effect for each crop, used to keep effects at least HOLD_TIME
    /// apart.
    /// </summary>
    private Dictionary<SelectController, float> lastFXTapTomatoes = new Dictionary<SelectController, float>();
    /// <summary>
    /// Adds plants, plays the tap sound, spawns a client at a weighted random crop and may show a
    /// tap effect. It returns before any of that if the farm is missing, the crop level is below
    /// zero, or no plants could be added.
    /// </summary>
    private void OnCropClick(SelectController selectController, bool isSingleTap, Vector3? position) {
      //Add a plant
      var farmModel = _farmSystem.GetModel(selectController.farmTypeIndex);

      if (farmModel == null || farmModel.GetCropLevel(selectController.elementIndex) < 0) {
        return;
      }

      // With multiFarmTap on, plants go to every farm. A farm that took plants counts as success;
      // the fail sound plays only when none did.
      if (_gameController.model.multiFarmTap) {
        bool added = false;
        for (int i = 0, iMax = _farmSystem.modelManager.models.Count; i < iMax; i++) {
          var model = _farmSystem.modelManager.models[i];
          added |= _farmSystem.AddPlants(model);
        }
        if (!added) {
          _musicSystem.PlayCropFail();
          return;
        }
      } else {
        bool added = _farmSystem.AddPlants(farmModel);
        if (!added) {
          _musicSystem.PlayCropFail();
          return;
        }
      }


      if (isSingleTap) {
        // Only single taps pause camera pan and zoom for DISABLED_CAMERA_DURATION; UpdateSystem
        // turns them back on.
        DisableCamera();
      }
      _musicSystem.PlayCropTap();

      MapController map = _gameController.mapController;
      // Crop transforms come from the first map farm, whichever farm was tapped.
      MapFarmModel mapFarmModel = map.farms[0];

      // Each crop index with level 0 or more is added level+1 times, so higher levels are picked
      // more often. Levels [0, 2, -1] give [0, 1, 1, 1], and index 1 wins three times in four.
      int length = farmModel.dynamicModel.cropLevels.Count;
      List<int> droppingIndexes = new List<int>();
      for (int i = 0; i < length; i++) {
        if (farmModel.dynamicModel.cropLevels[i] > -1) {
          for (int j = 0; j <= farmModel.dynamicModel.cropLevels[i]; j++) {
            droppingIndexes.Add(i);
          }
        }
      }
      // The int overload of Random.Range excludes its upper bound, so every list position can be
      // chosen.
      int randomIndex = droppingIndexes[UnityEngine.Random.Range(0, droppingIndexes.Count)];
      var dropCropTransform = mapFarmModel.crops[randomIndex].cropTransform;

      NewClientsController.instance.AddNewClient(dropCropTransform);

      #region FX TAP TOMATOES

      if (!lastFXTapTomatoes.ContainsKey(selectController)) lastFXTapTomatoes.Add(selectController, 0f);
      // Shows the effect only when a hit point is known and HOLD_TIME has passed since this crop's
      // last effect. The timestamp changes only when the pool returned an object.
      if (position.HasValue && Time.time > lastFXTapTomatoes[selectController] + HOLD_TIME) {
        var fxGo = GameObjectPool.instance.getObject("FX_TapTomatos", dontShow: true);
        if (fxGo != null) {
          lastFXTapTomatoes[selectController] = Time.time;
          fxGo.transform.position = position.Value;
          fxGo.GetComponent<ParticleSystem>().Play();
          // Hands the effect back to the pool to be destroyed after 2 s.
          GameObjectPool.instance.unloadObject(fxGo, destroy: true, timer: 2f);
        }
      }

      #endregion
    }

    private Dictionary<NewClientView, int> clientsToSend = new Dictionary<NewClientView, int>();
    private Dictionary<int, int> cars = new Dictionary<int, int>();

    private void ClientToPool() {
      activeClients--;
    }

    private float lastActiveClient = 0f;
    private int activeClients = 0;

    /// <summary>
    /// Sets the countdown that UpdateSystem watches, and turns off camera movement and zoom at
    /// once.
    /// </summary>
    private void DisableCamera() {
      _disabledCameraTimeLeft = DISABLED_CAMERA_DURATION;
      CameraMovementController cameraMovementController = _gameController.mapController.cameraMovementController;
      cameraMovementController.OnDisable();
      cameraMovementController.cameraZoom.DisableZoom();
    }

    private void OnCropHutClick(SelectController selectController) {
      var farmModel = _farmSystem.GetModel(selectController.farmTypeIndex);
      if (farmModel == null) {
        return;
      }
      var cropPopup = _menuProvider.GetMenuNow<CropPopup>(typeof(CropPopup).Name);
      cropPopup.SetFarmModel(farmModel);
      cropPopup.Show();
    }

    private void OnBirdClick(SelectController selectController) {
      // Looks for the drone on this object or on a parent.
      var droneController = selectController.GetComponentInParent<DroneController>();
      droneController.OnDroneClick();
    }

    private void OnLaboratoryClick(SelectController selectController) {
      var farmModel = _farmSystem.GetModel(selectController.farmTypeIndex);

      if (farmModel == null) {
        // With no model, only the index just after the last owned farm opens the buy popup. With 3
        // farms, index 3 offers a purchase and index 4 does nothing.
        if (selectController.farmTypeIndex == _farmSystem.modelManager.models.Count) {
          var buyFarmPopup = _menuProvider.GetMenuNow<BuyFarmPopup>(typeof(BuyFarmPopup).Name);
          buyFarmPopup.SetFarmTypeIndex(selectController.farmTypeIndex);
          buyFarmPopup.Show();
        }
        return;
      }

      var researchPopup = _menuProvider.GetMenuNow<ResearchPopup>(typeof(ResearchPopup).Name);
      researchPopup.SetFarmModel(farmModel);
      researchPopup.Show();
    }

    private void OnSiloClick(SelectController selectController) {
      var silosPopup = _menuProvider.GetMenuNow<SilosPopup>(typeof(SilosPopup).Name);
      silosPopup.Show();
    }

    private void OnShippingDepotClick(SelectController selectController) {
      var farmModel = _farmSystem.GetModel(selectController.farmTypeIndex);

      if (farmModel == null) {
        return;
      }

      var shippingDepotPopup = _menuProvider.GetMenuNow<ShippingDepotPopup>(typeof(ShippingDepotPopup).Name);
      shippingDepotPopup.SetFarmModel(farmModel);
      shippingDepotPopup.Show();
    }
  }
}
