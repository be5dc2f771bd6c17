using HutongGames.PlayMaker;

namespace zaltanix.tutorial.actions
{
    /// <summary>A tutorial step that stores how far the player got, for a restarted tutorial to resume from.</summary>
    public class SetTutorialProgress : FsmStateAction
    {
        public FsmInt progress;

        public override void OnEnter()
        {
            Owner.GetComponent<TutorialController>().SetProgress(progress.Value);
            Finish();
        }
    }
}
