using HutongGames.PlayMaker;

namespace zaltanix.idlecats {
    [ActionCategory("Tutorial")]
    [Tooltip("Show the MainMenu tarrgetCropFx")]
    public class ShowTargetCropFx : FsmStateAction {

        public override void OnEnter() {
            // The effect lives on the map controller, not on a menu, so it is reached through
            // gameController.
            var controller = Owner.GetComponent<IdleCatsTutorialController>();
            MapController map = controller.gameController.mapController;
            // Finishes at once, so the effect keeps playing until HideTargetCropFx stops it.
            map.targetCropFx.Play();
            Finish();
        }
    }
}
