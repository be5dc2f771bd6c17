using HutongGames.PlayMaker;

namespace zaltanix.tutorial.actions
{
    /// <summary>A step of a tutorial that a restarted tutorial may go back to: it says whether the saved progress resumes at it.</summary>
    public abstract class ResumableTutorialStep : FsmStateAction
    {
        public abstract bool ShouldResume();

        public override void OnEnter()
        {
            Finish();
        }
    }
}
