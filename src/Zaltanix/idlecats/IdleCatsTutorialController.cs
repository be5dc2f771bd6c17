/*
 * Game-specific tutorial controller that hands its injected game systems to the tutorial actions
 * and keeps tutorial progress in the game model under progressId. SetProgress only raises the
 * stored level or sets it to completed, and a completed tutorial stays completed.
 */
using zaltanix.ui;
using zaltanix.tutorial;
using UnityEngine;
using Zenject;
using Zaltanix.Kernel;

namespace zaltanix.idlecats
{
public class IdleCatsTutorialController : TutorialController
{
    [Inject][HideInInspector] public MenuProvider menuProvider;
    [Inject][HideInInspector] public MenuController menuController;
    [Inject][HideInInspector] public GameController gameController;
    [Inject][HideInInspector] public SelectSystem selectSystem;
    [Inject][HideInInspector] public FarmSystem farmSystem;
    [Inject][HideInInspector] public DroneSystem droneSystem;
    [Inject][HideInInspector] public IMessageBusGlobalSubscriber messageBus;

    public override int GetProgress()
    {
        // The Evolve tutorial counts as done once the farm level is above zero, and this read also
        // writes the completed level to the model.
        if (tutorialId == "Evolve")
        {
            if (farmSystem.Level > 0)
            {
                SetProgress(COMPLETED_PROGRESS_LEVEL);
                return COMPLETED_PROGRESS_LEVEL;
            }
        }
        GameModel model = gameController.model;
        return model.GetTutorialProgress(progressId);
    }

    public override bool SetProgress(int progressLevel)
    {
        GameModel model = gameController.model;
        int progress = model.GetTutorialProgress(progressId);

        if (progress != COMPLETED_PROGRESS_LEVEL)
        {
            // Writes only a higher level or the completed level. Example: with 3 stored, a request
            // for 2 returns false and a request for 5 stores 5 and returns true. Once completed is
            // stored, every call returns false.
            if ((progress < progressLevel) || (progressLevel == COMPLETED_PROGRESS_LEVEL))
            {
                model.SetTutorialProgress(progressId, progressLevel);
                return true;
            }
        }
        
        return false;
    }
}
}
