/*
 * A PlayMaker tutorial action that fills the LabelPopup with a title and description from the "UI"
 * language table, using keys taken from its FSM strings. It shows the popup and finishes at once,
 * without waiting for it to close.
 */
using zaltanix.ui;
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Show the Popup")]
    public class ShowPopup : FsmStateAction {
        public FsmString titleKey;
        public FsmString descriptionKey;

        public override void OnEnter() {
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            LabelPopup menu = controller.menuProvider.GetMenuNow<LabelPopup>("LabelPopup");
            menu.SetTitleText(Language.Get(titleKey.Value, "UI"));
            menu.SetDescriptionText(Language.Get(descriptionKey.Value, "UI"));
            menu.Show();
            Finish();
        }
    }
}
