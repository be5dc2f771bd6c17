/*
 * Clears a FilteredInputModule's filter and both callbacks, so its Process passes every touch to
 * the base module again.
 */
using HutongGames.PlayMaker;
using zaltanix.input;

namespace zaltanix.tutorial.actions
{
    /// <summary>A tutorial step that lets every touch through its tutorial's input module again.</summary>
    public class UnfilterInput : FsmStateAction
    {
        public static void Unfilter(FilteredInputModule inputModule)
        {
            if (inputModule == null)
            {
                return;
            }
            // A null clickableObject turns isFilterEnabled off; the other fields are also cleared
            // so a later filter starts without stale objects or callbacks.
            inputModule.clickableObject = null;
            inputModule.clickableWithoutCallbackObjects = null;
            inputModule.onTouchHandled = null;
            inputModule.onTouchUnhandled = null;
        }

        public override void OnEnter()
        {
            Unfilter(Owner.GetComponent<TutorialController>()?.inputModule);
            Finish();
        }
    }
}
