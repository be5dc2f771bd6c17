using HutongGames.PlayMaker;

namespace zaltanix.tutorial.actions
{
    /// <summary>The last step of a tutorial: stores it as completed and stops it.</summary>
    public class FinishTutorial : FsmStateAction
    {
        public override void OnEnter()
        {
            TutorialController controller = Owner.GetComponent<TutorialController>();
            controller.SetProgress(TutorialController.COMPLETED_PROGRESS_LEVEL);
            Finish();
            controller.Disable();
        }
    }
}
