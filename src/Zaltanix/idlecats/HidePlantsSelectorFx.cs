/*
 * A PlayMaker tutorial action that stops the main menu's plants selector effect, then finishes
 * straight away.
 */
using zaltanix.ui;
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Hide the MainMenu plantsSelectorFx")]
    public class HidePlantsSelectorFx : FsmStateAction {

        public override void OnEnter() {
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            MainMenu menu = controller.menuProvider.GetMenuNow<MainMenu>("MainMenu");
            menu.plantsSelectorFx.Stop();
            Finish();
        }
    }
}
