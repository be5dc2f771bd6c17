using HutongGames.PlayMaker;

namespace zaltanix.tutorial.actions
{
    /// <summary>
    /// A step of a tutorial that a restarted tutorial may go back to: when the saved progress
    /// resumes at it, it sends resumeEvent (towards its step), else it finishes and lets the next
    /// one decide.
    /// </summary>
    public abstract class ResumableTutorialStep : FsmStateAction
    {
        public FsmEvent resumeEvent;

        public abstract bool ShouldResume();

        public override void OnEnter()
        {
            if (ShouldResume())
            {
                Fsm.Event(resumeEvent);
            }
            else
            {
                Finish();
            }
        }
    }
}
