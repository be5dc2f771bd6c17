/*
 * Resume check for the main tutorial: a step resumes only while the owner's tutorial progress is
 * at most maxProgressLevel and not completed.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using zaltanix.tutorial;
using zaltanix.tutorial.actions;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
[ActionCategory("MainTutorialResume")]
public class ProgressResumeStep : ResumableTutorialStep
{
    public FsmInt maxProgressLevel;

    public override bool ShouldResume()
    {
        TutorialController tutorialController = Owner.GetComponent<TutorialController>();
        int progress = tutorialController.GetProgress();
        // Example: with maxProgressLevel 4, progress 4 resumes and progress 5 does not.
        if ((progress > maxProgressLevel.Value)
            || (progress == TutorialController.COMPLETED_PROGRESS_LEVEL))
        {
            return false;
        }
        return true;
    }
}

public class MainTutorialResumeActions : MonoBehaviour
{
}
}
