/*
 * A PlayMaker tutorial action that plays the main menu's plants selector effect, then finishes
 * straight away.
 */
using zaltanix.ui;
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Show the MainMenu plantsSelectorFx")]
    public class ShowPlantsSelectorFx : FsmStateAction {

        public override void OnEnter() {
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            MainMenu menu = controller.menuProvider.GetMenuNow<MainMenu>("MainMenu");
            menu.plantsSelectorFx.Play();
            Finish();
        }
    }
}
