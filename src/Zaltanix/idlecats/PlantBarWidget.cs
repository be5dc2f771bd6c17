/*
 * Shows a farm's button in a bar, with an icon chosen by the farm's level, and manages at most one
 * pooled evolution-ready effect on that button. Show and Hide toggle both this object and the
 * button. Hide also returns any evolution effect to the pool.
 */
using Zaltanix.Core.Game.AssetsProviders;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats{

    public class PlantBarWidget : MonoBehaviour{

        public RadioButton button;
        public TextMeshProUGUI plantsLabel;
        public ParticleSystem addPlantsFx;

        [HideInInspector] public ParticleSystem evolutionFx;

        [Inject] private IAssetProvider _assetProvider;

        public void SetFarmModel (FarmModel farmModel) {
            // The sprite name is the icon, an underscore and the level, so icon "ab" at level 3
            // gives "ab_3".
            string spriteName = farmModel.staticModel.icon + "_" + farmModel.dynamicModel.level;
            button.icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(spriteName, false, CleanType.ON_EXIT_SCENE);
        }

        public void Show(){
            gameObject.SetActive(true);
            button.gameObject.SetActive(true);
        }
        public void Hide(){
            gameObject.SetActive(false);
            button.gameObject.SetActive(false);

            if(evolutionFx != null){
                // The effect is returned to the pool and the field cleared, so a later
                // ShowEvolutionFx spawns a fresh effect.
                WidgetPool.instance.unloadObject(evolutionFx.gameObject, true, 0f);
                evolutionFx = null;
            }
        }

        public void ShowEvolutionFx(){
            // An effect is spawned only when none is held, so repeated calls keep a single effect
            // centred on the button.
            if(evolutionFx == null){
                evolutionFx = WidgetPool.instance.getObject("FX_EvolutionReady", true).GetComponent<ParticleSystem>();
                Transform evolutionFxTransform = evolutionFx.transform;
                evolutionFxTransform.SetParent(button.transform);
                evolutionFxTransform.localPosition = Vector3.zero;
                evolutionFxTransform.localScale = Vector3.one;
                evolutionFxTransform.rotation = Quaternion.identity;
                evolutionFx.Play();
            }
        }

        public void HideEvolutionFx(){
            if(evolutionFx != null){
                WidgetPool.instance.unloadObject(evolutionFx.gameObject, true, 0f);
                evolutionFx = null;
            }
        }
    }
}
