/*
 * Fills the booster inventory popup: each booster in the static data goes into one widget slot,
 * leftover slots are hidden, and the description shows the summed booster bonus rounded down.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats {
    public class BoosterInventoryPopup : IdleCatsBasicPopup {

        public TextMeshProUGUI boltDescriptionLabel;
        public BoosterItemWidget[] boosterItemWidgets;

        [Inject] private GameStaticModel _gameStaticModel;
        
        public void OnInAnimationStart() {
            int i = 0;
            foreach(KeyValuePair<string, BoosterStaticModel> boosterItem in _gameStaticModel.boosters) {
                BoosterStaticModel boosterStaticModel = boosterItem.Value;
                // The loop assumes there are at least as many widget slots as there are boosters.
                BoosterItemWidget boosterItemWidget = boosterItemWidgets[i];
                boosterItemWidget.SetBoosterStaticModel(boosterStaticModel);
                boosterItemWidget.Show();
                i++;
            }
            for(int r = i; r < boosterItemWidgets.Length; r++) {
                BoosterItemWidget boosterItemWidget = boosterItemWidgets[r];
                boosterItemWidget.Hide();
            }
            float totalBonus = GetTotalBoosterValueBonus(this._gameStaticModel);
            boltDescriptionLabel.text = string.Format(Language.Get("UI_BOOSTER_INVENTORY_POPUP_BOLT_DESCRIPTION", "UI"), Mathf.FloorToInt(totalBonus).ToString());
        }

        /// <summary>
        /// Looks up every booster id from the first enum value through BOLT_50 by its enum name and
        /// sums their bonus values. Example: bonuses 10.5 and 20 give 30.5, which the label shows
        /// as 30.
        /// </summary>
        public static float GetTotalBoosterValueBonus(GameStaticModel gameStaticModel) {
            float totalBonus = 0;
            for(int i = 0; i <= (int)BoosterStaticModel.eBoosterId.BOLT_50; i++) {
                BoosterStaticModel.eBoosterId boosterId = (BoosterStaticModel.eBoosterId) i;
                BoosterStaticModel boosterStaticModel = gameStaticModel.GetBooster(boosterId.ToString());
                totalBonus += boosterStaticModel.bonus;
            }
            return totalBonus;
        }
    }
}
