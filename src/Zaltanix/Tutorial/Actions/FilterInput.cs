using HutongGames.PlayMaker;
using zaltanix.input;

namespace zaltanix.tutorial.actions
{
    /// <summary>A tutorial step that lets only the touches on one object (by name) through its tutorial's input module; it finishes when that object is touched.</summary>
    public class FilterInput : FsmStateAction
    {
        public FsmString clickableObject;

        public override void OnEnter()
        {
            FilteredInputModule inputModule = Owner.GetComponent<TutorialController>().inputModule;
            inputModule.clickableObject = clickableObject.Value;
            inputModule.onTouchHandled = Finish;
        }
    }
}
