/*
 * A PlayMaker tutorial action that finishes right away on entering its state.
 */
using zaltanix.ui;
using DoozyUI;
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Show the notification permission Popup")]
    public class ShowNotificationPermissionPopup : FsmStateAction {

        public override void OnEnter() {
            Finish();
        }
    }
}
