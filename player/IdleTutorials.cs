using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using zaltanix.idlecats;
using zaltanix.tutorial;
using zaltanix.tutorial.actions;

namespace Player
{
    /// <summary>
    /// The idle game's five tutorials as state machines (the assets that the first commit lacks),
    /// each the plainest one made of the first commit's tutorial actions, in the order their names
    /// and progress levels give: the main tutorial taps a crop, builds a second crop, opens the
    /// shipping depot and the laboratory (progress 1 to 4, resumed by ProgressResumeStep), then
    /// undoes its locks; the others show the plant button (discover, evolve) or the prestige button,
    /// with the map taking only taps on the crops, and go back to that step when the evolve or
    /// prestige popup is closed without an evolution or a prestige; the last one explains the
    /// prestige's seeds.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Where the map puts the first farm's places (see MapFarm).</summary>
        static readonly Vector3 Crop0 = new Vector3(-3f, 0f, 0f), CropHut = new Vector3(-6f, 0f, 0f),
            Depot = new Vector3(6f, 0f, 0f), Laboratory = new Vector3(0f, 0f, 6f), Above = new Vector3(0f, 2f, 0f);

        static void TutorialSteps(IdleCatsTutorialController tutorial)
        {
            PlayMakerFSM component = tutorial.gameObject.AddComponent<PlayMakerFSM>();
            component.enabled = false;
            Fsm fsm = component.Fsm;
            fsm.Name = tutorial.tutorialId + "Tutorial";
            FsmInt farm = fsm.Variables.GetFsmInt("farmTypeIndex");
            FsmString plantButton = fsm.Variables.GetFsmString("plantButton");
            plantButton.Value = "plantBarWidgets0";
            List<FsmState> states = new List<FsmState>();
            switch (tutorial.tutorialId)
            {
                case "Main":
                    states.Add(State("Start", "Resume", new PauseDrones(), new DisableTopMainMenuUI(), new DisableBottomMainMenuUI(),
                        new DisableCameraMovement(), new DisableCropDialogs()));
                    string[] steps = { "TapCrop", "BuildCrop", "Depot", "Laboratory" };
                    FsmState resume = State("Resume", "End", steps.Select((step, progress) => (FsmStateAction)new ProgressResumeStep
                    {
                        maxProgressLevel = progress, resumeEvent = new FsmEvent(step),
                    }).ToArray());
                    resume.Transitions = resume.Transitions.Concat(steps.Select(step => new FsmTransition { FsmEvent = new FsmEvent(step), ToState = step })).ToArray();
                    states.Add(resume);
                    states.Add(State("TapCrop", "TapCropDone", new MoveCamera { targetPosition = Crop0, tweenDuration = 0.5f },
                        Dialog("TUTORIAL_MAIN_TAP"), new ShowGoal { titleKey = "TUTORIAL_MAIN_GOAL", descriptionKey = "TUTORIAL_MAIN_GOAL_DESC" },
                        new ShowTargetCropFx(), new ShowTutorialArrow { arrowPosition = Crop0 + Above },
                        new FilterSelect { type = SelectController.eType.CROP, farmTypeIndex = farm }, new WaitUntilPlants { targetPlants = 30 }));
                    states.Add(State("TapCropDone", "BuildCrop", new HideTargetCropFx(), new HideTutorialArrows(), new HideGoal(), Progress(1)));
                    states.Add(State("BuildCrop", "BuildCropDone", new MoveCamera { targetPosition = CropHut, tweenDuration = 0.5f },
                        Dialog("TUTORIAL_MAIN_CROP"), new ShowTutorialArrow { arrowPosition = CropHut + Above },
                        new FilterSelect { type = SelectController.eType.CROP_HUT, farmTypeIndex = farm }, new WaitUntilCrop2Built()));
                    states.Add(State("BuildCropDone", "Depot", new HideTutorialArrows(), Progress(2)));
                    states.Add(State("Depot", "DepotDone", new MoveCamera { targetPosition = Depot, tweenDuration = 0.5f },
                        Dialog("TUTORIAL_MAIN_DEPOT"), new ShowTutorialArrow { arrowPosition = Depot + Above },
                        new FilterSelect { type = SelectController.eType.SHIPPING_DEPOT, farmTypeIndex = farm }, new WaitUntilShippingDepotPopupClosed()));
                    states.Add(State("DepotDone", "Laboratory", new HideTutorialArrows(), Progress(3)));
                    states.Add(State("Laboratory", "LaboratoryDone", new MoveCamera { targetPosition = Laboratory, tweenDuration = 0.5f },
                        Dialog("TUTORIAL_MAIN_LABORATORY"), new ShowTutorialArrow { arrowPosition = Laboratory + Above },
                        new FilterSelect { type = SelectController.eType.LABORATORY, farmTypeIndex = farm }, new WaitUntilResearchPopupClosed()));
                    states.Add(State("LaboratoryDone", "End", new HideTutorialArrows(), new HideDialog(), Progress(4)));
                    states.Add(State("End", null, new HideTargetCropFx(), new HideTutorialArrows(), new HideGoal(), new UnfilterSelect(),
                        new EnableCameraMovement(), new EnableCropDialogs(), new MainFinishTutorial(), new ShowNotificationPermissionPopup(), new FinishTutorial()));
                    break;
                case "Discover":
                case "Evolve":
                    states.Add(State("Start", "Open", Dialog("TUTORIAL_" + tutorial.tutorialId.ToUpperInvariant()), new ShowPlantsSelectorFx(),
                        new ShowUITutorialArrow { targetTransformName = plantButton, arrowAngle = 90f }, MapFilter(farm), new FilterInput { clickableObject = plantButton }));
                    bool evolve = tutorial.tutorialId == "Evolve";
                    states.Add(State("Open", evolve ? "Closed" : "End", new HidePlantsSelectorFx(), new HideUITutorialArrows(), new HideDialog(), new UnfilterInput(),
                        new UnfilterSelect(), new WaitUntilEvolutionPopupClosed()));
                    if (evolve)
                    {
                        // An evolution completes the tutorial (its progress follows the farm's level): the popup closed without one goes back to the first step.
                        states.Add(BackToStart(State("Closed", "Evolved", new ProgressResumeStep
                        {
                            maxProgressLevel = TutorialController.COMPLETED_PROGRESS_LEVEL, resumeEvent = StartEvent,
                        })));
                        states.Add(State("Evolved", "End", new WaitUntilEvolved()));
                    }
                    states.Add(State("End", null, new FinishTutorial()));
                    break;
                case "Prestige":
                    states.Add(State("Start", "Open", new PauseDrones(), Dialog("TUTORIAL_PRESTIGE"),
                        new ShowUITutorialArrow { targetTransformName = "prestigeButton", arrowAngle = 90f }, MapFilter(farm), new FilterInput { clickableObject = "prestigeButton" }));
                    states.Add(BackToStart(State("Open", "End", new HideUITutorialArrows(), new HideDialog(), new UnfilterInput(), new UnfilterSelect(), new ResumeDrones(),
                        Progress(TutorialController.COMPLETED_PROGRESS_LEVEL), new WaitUntilPrestigePopupClosed { closedEvent = StartEvent }, new WaitUntilPrestige())));
                    states.Add(State("End", null, new FinishTutorial()));
                    break;
                case "EndPrestige":
                    states.Add(State("Start", "End", new ShowPopup { titleKey = "UI_TUTORIAL_END_PRESTIGE", descriptionKey = "UI_TUTORIAL_END_PRESTIGE_DESC" }));
                    states.Add(State("End", null, new FinishTutorial()));
                    break;
            }
            fsm.States = states.ToArray();
        }

        /// <summary>A state with its actions, which goes on to the next state once they have all finished (or ends the machine without one).</summary>
        static FsmState State(string name, string next, params FsmStateAction[] actions) => new FsmState
        {
            Name = name,
            Actions = actions,
            Transitions = next == null ? new FsmTransition[0] : new[] { new FsmTransition { FsmEvent = FsmEvent.Finished, ToState = next } },
        };

        static readonly FsmEvent StartEvent = new FsmEvent("Start");

        /// <summary>The state, which also goes back to the first step on StartEvent.</summary>
        static FsmState BackToStart(FsmState state)
        {
            state.Transitions = state.Transitions.Append(new FsmTransition { FsmEvent = StartEvent, ToState = "Start" }).ToArray();
            return state;
        }

        /// <summary>While a tutorial points at a button, the map takes only taps on the farm's crops, as in the main tutorial's first step.</summary>
        static FilterSelect MapFilter(FsmInt farm) => new FilterSelect { type = SelectController.eType.CROP, farmTypeIndex = farm };

        static ShowDialog Dialog(string key) => new ShowDialog { dialogKey = key, dialogSound = "" };

        static SetTutorialProgress Progress(int progress) => new SetTutorialProgress { progress = progress };
    }
}
