/*
 * PlayMaker actions that let the tutorial state machine drive the game; most find the
 * IdleCatsTutorialController on their owner and work through its injected systems and menu
 * provider. Instant actions do their work in OnEnter and finish at once. Wait actions keep
 * references from OnEnter, test a condition in OnUpdate each frame until they finish, and drop
 * those references in OnExit. Several popup waits need the popup to be seen open and then closed,
 * so a popup that is never opened keeps the state waiting.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using zaltanix.tutorial.actions;
using UIWhiteBorder;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace zaltanix.idlecats
{
/// <summary>
/// Shows the tutorial dialog menu with localized text and plays a sound, then finishes without
/// waiting for the player.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Shows character dialog")]
public class ShowDialog : FsmStateAction
{
    [Tooltip("Dialog localization tab")]
    public FsmString dialogKey;
    [Tooltip("Dialog sound")]
    public FsmString dialogSound;

    /// <summary>
    /// Clears both keys so a reset action starts with no dialog text or sound set.
    /// </summary>
    public override void Reset()
    {
        dialogKey = null;
        dialogSound = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        TutorialDialogMenu dialogMenu = controller.menuProvider.GetMenuNow<TutorialDialogMenu>("TutorialDialogMenu");
        // An empty or unset dialogSound falls back to this default click sound.
        string sound = "ui_tab_click";
        if (!string.IsNullOrEmpty(dialogSound.Value)) sound = dialogSound.Value;

        // The key is resolved through Language.Get together with the TUTORIAL section name.
        dialogMenu.SetText(Language.Get(dialogKey.Value, "TUTORIAL"));
        dialogMenu.PlaySound(sound);
        dialogMenu.Show();

        Finish();
    }
}

/// <summary>
/// Hides the same dialog menu that ShowDialog opens.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Hides the dialog menu")]
public class HideDialog : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        TutorialDialogMenu dialogMenu = controller.menuProvider.GetMenuNow<TutorialDialogMenu>("TutorialDialogMenu");
        dialogMenu.Hide();

        Finish();
    }
}

/// <summary>
/// Fills the tutorial goal menu with a localized title and description from the TUTORIAL section
/// and shows it.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Shows goal popup")]
public class ShowGoal : FsmStateAction
{
    [Tooltip("Goal title")]
    public FsmString titleKey;
    [Tooltip("Goal description")]
    public FsmString descriptionKey;

    /// <summary>
    /// Clears both keys, as ShowDialog.Reset does.
    /// </summary>
    public override void Reset()
    {
        titleKey = null;
        descriptionKey = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        TutorialGoalMenu goalMenu = controller.menuProvider.GetMenuNow<TutorialGoalMenu>("TutorialGoalMenu");

        goalMenu.SetTitle(Language.Get(titleKey.Value, "TUTORIAL"));
        goalMenu.SetDescription(Language.Get(descriptionKey.Value, "TUTORIAL"));
        goalMenu.Show();

        Finish();
    }
}

/// <summary>
/// Hides the goal menu opened by ShowGoal.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Hides the goal popup")]
public class HideGoal : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        TutorialGoalMenu goalMenu = controller.menuProvider.GetMenuNow<TutorialGoalMenu>("TutorialGoalMenu");
        goalMenu.Hide();

        Finish();
    }
}

/// <summary>
/// Hands the position to the game controller, which shows the in-game arrow; HideTutorialArrows
/// removes it.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Shows the tutorial game arrow")]
public class ShowTutorialArrow : FsmStateAction
{
    public FsmVector3 arrowPosition;

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.gameController.ShowTutorialArrow(arrowPosition.Value);

        Finish();
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Hides the tutorial game arrows")]
public class HideTutorialArrows : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.gameController.HideTutorialArrows();

        Finish();
    }
}

/// <summary>
/// type is a plain enum field rather than an FSM variable, so it is fixed per state in the editor,
/// while farmTypeIndex can come from a variable. Both go to the select system filter, which
/// UnfilterSelect or MainFinishTutorial clears.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Filters the select system")]
public class FilterSelect : FsmStateAction
{
    public SelectController.eType type;
    public FsmInt farmTypeIndex;

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.selectSystem.Filter(type, farmTypeIndex.Value);

        Finish();
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Unfilters the select system")]
public class UnfilterSelect : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.selectSystem.Unfilter();

        Finish();
    }
}

/// <summary>
/// Waits until the first farm model has at least targetPlants plants; with a target of 3, it
/// finishes on the first frame the count reads 3 or more.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Unfilters the select system")]
public class WaitUntilPlants : FsmStateAction
{
    public FsmInt targetPlants;
    private FarmSystem _farmSystem;

    public override void Reset()
    {
        base.Reset();
        _farmSystem = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _farmSystem = controller.farmSystem;
    }

    public override void OnUpdate()
    {
        // Indexes models[0] directly, so the state needs at least one farm model to exist.
        if (_farmSystem.modelManager.models[0].plants >= targetPlants.Value)
            Finish();
    }

    public override void OnExit()
    {
        _farmSystem = null;
    }
}

/// <summary>
/// Resumes drones through the drone system; PauseDrones is its counterpart, and MainFinishTutorial
/// also resumes them.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Enables the drone system")]
public class ResumeDrones : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.droneSystem.ResumeDrones();

        Finish();
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Disables the drone system")]
public class PauseDrones : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        controller.droneSystem.PauseDrones();

        Finish();
    }
}

/// <summary>
/// DisableBottomMainMenuUI and DisableTopMainMenuUI each turn off one part of the main menu;
/// MainFinishTutorial turns the whole UI back on with EnableUI.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Disables the bottom MainMenu UI")]
public class DisableBottomMainMenuUI : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        MainMenu _mainMenu = controller.menuProvider.GetMenuNow<MainMenu>("MainMenu");
        _mainMenu.DisableBottomUI();

        Finish();
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Disables the top MainMenu UI")]
public class DisableTopMainMenuUI : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        MainMenu _mainMenu = controller.menuProvider.GetMenuNow<MainMenu>("MainMenu");
        _mainMenu.DisableTopUI();

        Finish();
    }
}

/// <summary>
/// FindObjectsOfType returns only active objects present at this moment, so crops created later are
/// not touched by this action.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Enables the empty crop dialogs")]
public class EnableCropDialogs : FsmStateAction
{
    public override void OnEnter()
    {
        EmptyCropController[] _emptyCropControllers = UnityEngine.Object.FindObjectsOfType<EmptyCropController>();

        foreach (EmptyCropController ec in _emptyCropControllers)
        {
            ec.EnableDialog();
        }

        Finish();
    }
}

/// <summary>
/// Turns off the dialog of each empty crop found now, with the same limit to objects active at this
/// moment.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Disables the empty crop dialogs")]
public class DisableCropDialogs : FsmStateAction
{
    public override void OnEnter()
    {
        EmptyCropController[] _emptyCropControllers = UnityEngine.Object.FindObjectsOfType<EmptyCropController>();

        foreach (EmptyCropController ec in _emptyCropControllers)
        {
            ec.DisableDialog();
        }

        Finish();
    }
}

/// <summary>
/// Turns camera panning and zoom back on together; DisableCameraMovement turns both off.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Enables the camera movement")]
public class EnableCameraMovement : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        CameraMovementController _cameraMovementController = controller.gameController.mapController.cameraMovementController;
        _cameraMovementController.OnEnableFromTutorial();

        CameraZoomController _cameraZoomController = _cameraMovementController.cameraZoom;
        _cameraZoomController.EnableZoomFromTutorial();

        Finish();
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Disables the camera movement")]
public class DisableCameraMovement : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        CameraMovementController _cameraMovementController = controller.gameController.mapController.cameraMovementController;
        _cameraMovementController.OnDisableFromTutorial();

        CameraZoomController _cameraZoomController = _cameraMovementController.cameraZoom;
        _cameraZoomController.DisableZoomFromTutorial();

        Finish();
    }
}

/// <summary>
/// Starts a camera tween to targetPosition over tweenDuration and finishes in the same frame, so
/// the next state begins while the camera is still moving.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Disables the camera movement")]
public class MoveCamera : FsmStateAction
{
    public FsmVector3 targetPosition;
    public FsmFloat tweenDuration;

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        CameraMovementController _cameraMovementController = controller.gameController.mapController.cameraMovementController;
        _cameraMovementController.MoveTween(targetPosition.Value, tweenDuration.Value, true);

        Finish();
    }

}

/// <summary>
/// Shows the crop popup's tutorial arrow, then waits until the first farm has a second crop level
/// that is zero or more and the crop popup is closed. Example: cropLevels [2, -1] keeps waiting,
/// and [2, 0] finishes once the popup is hidden.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until crop 2 is built")]
public class WaitUntilCrop2Built : FsmStateAction
{
    private CropPopup _cropPopup;
    private FarmSystem _farmSystem;

    public override void Reset()
    {
        base.Reset();
        // Reset can run while the arrow is still shown, so it is hidden here as well as in OnExit.
        if (_cropPopup != null)
        {
            _cropPopup.HideTutorialArrow();
        }
        _cropPopup = null;
        _farmSystem = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _cropPopup = controller.menuProvider.GetMenuNow<CropPopup>("CropPopup");
        _cropPopup.ShowTutorialArrow();
        _farmSystem = controller.farmSystem;
    }

    public override void OnUpdate()
    {
        var farmModel = _farmSystem.modelManager.models[0];
        if (farmModel.dynamicModel.cropLevels.Count >= 2 && (farmModel.dynamicModel.cropLevels[1] >= 0) && !_cropPopup.isVisible)
            Finish();
    }

    public override void OnExit()
    {
        _cropPopup.HideTutorialArrow();
        _cropPopup = null;
        _farmSystem = null;
    }
}

/// <summary>
/// Finishes only after the research popup has been seen open and then closed. _wasVisible starts
/// false, so the first frame the popup shows sets the flag and a later frame that finds it hidden
/// finishes; the else-if means both cannot happen in one frame.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until ResearchPopup is closed")]
public class WaitUntilResearchPopupClosed : FsmStateAction
{
    private ResearchPopup _researchPopup;
    private bool _wasVisible;

    public override void Reset()
    {
        base.Reset();
        _researchPopup = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _researchPopup = controller.menuProvider.GetMenuNow<ResearchPopup>("ResearchPopup");
        _wasVisible = false;
    }

    public override void OnUpdate()
    {
        if (!_wasVisible && _researchPopup.isVisible)
        {
            _wasVisible = true;
        }
        else if (_wasVisible && !_researchPopup.isVisible)
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        _researchPopup = null;
    }
}

/// <summary>
/// Same open-then-close rule as WaitUntilResearchPopupClosed, applied to the shipping depot popup.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until ShippingDepotPopup is closed")]
public class WaitUntilShippingDepotPopupClosed : FsmStateAction
{
    private ShippingDepotPopup _shippingDepotPopup;
    private bool _wasVisible;

    public override void Reset()
    {
        base.Reset();
        _shippingDepotPopup = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _shippingDepotPopup = controller.menuProvider.GetMenuNow<ShippingDepotPopup>("ShippingDepotPopup");
        _wasVisible = false;
    }

    public override void OnUpdate()
    {
        if (!_wasVisible && _shippingDepotPopup.isVisible)
        {
            _wasVisible = true;
        }
        else if (_wasVisible && !_shippingDepotPopup.isVisible)
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        _shippingDepotPopup = null;
    }
}

/// <summary>
/// Finds a UI object by name and points the UI arrow widget at it, retrying each frame for up to
/// three seconds of frame time. If the object never appears, the state finishes with no arrow
/// shown; a missing widget or an empty name finishes on the first update.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Shows the tutorial game arrow")]
public class ShowUITutorialArrow : FsmStateAction
{
    public FsmString targetTransformName;
    public FsmFloat arrowAngle;

    private UITutorialArrowWidget _uiTutorialArrowWidget;
    private float _timeLeft;

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _uiTutorialArrowWidget = controller.menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
        // The retry budget restarts at three seconds each time the state is entered.
        _timeLeft = 3f;
    }

    public override void OnUpdate()
    {
        if ((_uiTutorialArrowWidget == null) || string.IsNullOrEmpty(targetTransformName.Value))
        {
            Finish();
            return;
        }

        // GameObject.Find matches only active objects, so a hidden target counts as not found and
        // uses up the time limit.
        GameObject target = GameObject.Find(targetTransformName.Value);
        if (target != null)
        {
            RectTransform rectTransform = target.GetComponent<RectTransform>();
            _uiTutorialArrowWidget.ShowArrow(rectTransform, arrowAngle.Value);
            Finish();
        }
        else
        {
            // Example: at 60 frames a second, the 3 second budget lasts about 180 updates.
            _timeLeft -= Time.deltaTime;
            if (_timeLeft <= 0f)
            {
                Finish();
            }
        }
    }

    public override void OnExit()
    {
        _uiTutorialArrowWidget = null;
    }
}

/// <summary>
/// Unlike MainFinishTutorial, this tolerates a null widget.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Hides the tutorial game arrows")]
public class HideUITutorialArrows : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        UITutorialArrowWidget _uiTutorialArrowWidget = controller.menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
        if (_uiTutorialArrowWidget != null)
        {
            _uiTutorialArrowWidget.Hide();
        }

        Finish();
    }
}

/// <summary>
/// Undoes the restrictions other tutorial actions apply: turns the main menu UI, camera movement
/// and zoom back on, clears the select and input filters, hides the dialog and the UI arrow, and
/// resumes drones, then finishes.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Main finish tutorial")]
public class MainFinishTutorial : FsmStateAction
{
    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();

        MainMenu _mainMenu = controller.menuProvider.GetMenuNow<MainMenu>("MainMenu");
        _mainMenu.EnableUI();

        // Camera movement and zoom are turned back on the same way EnableCameraMovement does it.
        CameraMovementController _cameraMovementController = controller.gameController.mapController.cameraMovementController;
        _cameraMovementController.OnEnableFromTutorial();

        CameraZoomController _cameraZoomController = _cameraMovementController.cameraZoom;
        _cameraZoomController.EnableZoomFromTutorial();

        controller.selectSystem.Unfilter();

        zaltanix.input.FilteredInputModule inputModule = controller.inputModule;
        UnfilterInput.Unfilter(inputModule);

        TutorialDialogMenu dialogMenu = controller.menuProvider.GetMenuNow<TutorialDialogMenu>("TutorialDialogMenu");
        dialogMenu.Hide();

        UITutorialArrowWidget _uiTutorialArrowWidget = controller.menuProvider.GetMenuNow<UITutorialArrowWidget>("UITutorialArrowWidget");
        _uiTutorialArrowWidget.Hide();

        controller.droneSystem.ResumeDrones();

        Finish();
    }
}

/// <summary>
/// Unlike the research popup wait, this finishes on the first frame the evolution popup is not
/// visible, so if it is not open when the state starts, the step ends at once.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until EvolutionPopup is closed")]
public class WaitUntilEvolutionPopupClosed : FsmStateAction
{
    private EvolutionPopup _evolutionPopup;

    public override void Reset()
    {
        base.Reset();
        _evolutionPopup = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _evolutionPopup = controller.menuProvider.GetMenuNow<EvolutionPopup>("EvolutionPopup");
    }

    public override void OnUpdate()
    {
        if (!_evolutionPopup.isVisible)
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        _evolutionPopup = null;
    }
}

/// <summary>
/// Treats a stop and restart of the game controller as the evolution having happened. It waits to
/// see isEnabled go false, then finishes on the first later frame it is true again; if the
/// controller never stops, the state keeps waiting.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until the farm has evolved")]
public class WaitUntilEvolved : FsmStateAction
{
    /// <summary>
    /// _wasDisabled is reset on each entry so that a stop seen in an earlier run of the state does
    /// not count.
    /// </summary>
    private GameController _gameController;
    private bool _wasDisabled;

    public override void Reset()
    {
        base.Reset();
        _gameController = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _gameController = controller.gameController;
        _wasDisabled = false;
    }

    public override void OnUpdate()
    {
        if (!_wasDisabled && !_gameController.isEnabled)
        {
            _wasDisabled = true;
        }
        else if (_wasDisabled && _gameController.isEnabled)
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        _gameController = null;
    }
}

/// <summary>
/// Same disable-then-enable rule as WaitUntilEvolved, used for a prestige.
/// </summary>
[ActionCategory("Tutorial")]
[Tooltip("Waits until the farm has done prestige")]
public class WaitUntilPrestige : FsmStateAction
{
    private GameController _gameController;
    private bool _wasDisabled;

    public override void Reset()
    {
        base.Reset();
        _gameController = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _gameController = controller.gameController;
        _wasDisabled = false;
    }

    public override void OnUpdate()
    {
        if (!_wasDisabled && !_gameController.isEnabled)
        {
            _wasDisabled = true;
        }
        else if (_wasDisabled && _gameController.isEnabled)
        {
            Finish();
        }
    }

    public override void OnExit()
    {
        _gameController = null;
    }
}

[ActionCategory("Tutorial")]
[Tooltip("Sends an event when PrestigePopup is closed without a prestige")]
public class WaitUntilPrestigePopupClosed : FsmStateAction
{
    public FsmEvent closedEvent;
    private PrestigePopup _prestigePopup;
    private GameController _gameController;
    private bool _wasVisible;

    public override void Reset()
    {
        base.Reset();
        _prestigePopup = null;
        _gameController = null;
    }

    public override void OnEnter()
    {
        IdleCatsTutorialController controller = Owner.GetComponent<IdleCatsTutorialController>();
        _prestigePopup = controller.menuProvider.GetMenuNow<PrestigePopup>("PrestigePopup");
        _gameController = controller.gameController;
        // Seeding the flag from the current visibility lets a popup already open on entry count as
        // opened, so closing it is enough to end the wait.
        _wasVisible = _prestigePopup.isVisible;
    }

    public override void OnUpdate()
    {
        // Same open-then-close rule as the research popup wait. A prestige closes the popup with
        // the game stopped for its sequence, which WaitUntilPrestige waits for, so the step just
        // finishes; closed with the game running, the popup was left without a prestige.
        if (!_wasVisible && _prestigePopup.isVisible)
        {
            _wasVisible = true;
        }
        else if (_wasVisible && !_prestigePopup.isVisible)
        {
            if (_gameController.isEnabled)
            {
                // Sends closedEvent to the state machine instead of finishing, so the FSM can
                // branch to another state.
                Fsm.Event(closedEvent);
            }
            else
            {
                Finish();
            }
        }
    }

    public override void OnExit()
    {
        _prestigePopup = null;
        _gameController = null;
    }
}


}
