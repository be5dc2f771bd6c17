/*
 * A PlayMaker tutorial action that plays the map controller's target crop effect, then finishes
 * straight away.
 */
using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Show the MainMenu tarrgetCropFx")]
    public class ShowTargetCropFx : FsmStateAction {

        public override void OnEnter() {
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            MapController mapController = controller.gameController.mapController;
            mapController.targetCropFx.Play();
            Finish();
        }
    }
}
