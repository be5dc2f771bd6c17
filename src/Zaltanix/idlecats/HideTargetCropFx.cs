/*
 * A PlayMaker tutorial action that stops the map controller's target crop effect, then finishes
 * straight away.
 */
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Hide the MainMenu tarrgetCropFx")]
    public class HideTargetCropFx : FsmStateAction {

        public override void OnEnter() {
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            MapController mapController = controller.gameController.mapController;
            mapController.targetCropFx.Stop();
            Finish();
        }
    }
}
