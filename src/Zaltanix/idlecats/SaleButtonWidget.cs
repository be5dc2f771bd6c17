/*
 * A button that advertises one active sale and counts down its remaining time. The sale's dynamic
 * model must be set before Show. Show looks up the static sale info, picks the icon by the sale's
 * popup colour, plays the effect and starts a coroutine that reads server time every 0.2 seconds.
 * When the countdown reaches zero the widget hides itself and forgets the sale. A click opens the
 * sale popup for the same sale.
 */
using UnityEngine;
using TMPro;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Sales;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Utils;
using ExtensionMethods = Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.ui;
using System.Collections;
using Zenject;

namespace zaltanix.idlecats
{
    public class SaleButtonWidget : BasicButton
    {
        public TextMeshProUGUI timeLeftLabel;
        public ParticleSystem fx;
        
        [Inject] private MenuProvider _menuProvider;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private GameStaticModel _gameStaticModel;

        private Coroutine _refreshTimeLeftCoroutine;
        private SaleInfoStaticModel _saleInfoStaticModel;

        public SaleDynamicModel saleDynamicModel 
        {
            get;
            private set;
        }

        public void SetSaleDynamicModel(SaleDynamicModel newSaleDynamicModel) 
        {
            saleDynamicModel = newSaleDynamicModel;
        }

        public void Show()
        {
            gameObject.SetActive(true);            

            _saleInfoStaticModel = _gameStaticModel.GetSaleInfo(saleDynamicModel.id);
            // The sprite name is built from the static sale's popup_color, so each colour needs a
            // matching sprite resource.
            icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("Sales/icon_offer_" + _saleInfoStaticModel.popup_color, false, CleanType.ON_EXIT_SCENE);

            // Unity cannot start a coroutine on an inactive object. If a parent is inactive, the
            // effect and countdown are skipped.
            if (gameObject.activeInHierarchy)
            {
                fx.Play();
                // Stopping any countdown first keeps repeated Show calls from running two
                // countdowns at once.
                StopRefreshTimeLeft();
                _refreshTimeLeftCoroutine = StartCoroutine(RefreshTimeLeft());
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            
            saleDynamicModel = null;
            _saleInfoStaticModel = null;
            StopRefreshTimeLeft();
        }

        public void OnButtonClick()
        {
            SalePopup salePopup = _menuProvider.GetMenuNow<SalePopup>("SalePopup");
            salePopup.SetSaleDynamicModel(saleDynamicModel);
            salePopup.Show();
        }

        private void StopRefreshTimeLeft()
        {
            if (_refreshTimeLeftCoroutine != null)
            {
                StopCoroutine(_refreshTimeLeftCoroutine);
                _refreshTimeLeftCoroutine = null;
            }
        }
        
        private IEnumerator RefreshTimeLeft()
        {
            // This starting value only lets the loop make its first pass; the real value is
            // computed inside.
            int timeLeft = 1000;
            while (timeLeft > 0)
            {
                int currentTime = _serverTimeController.GetServerTimestamp();
                // Example: end_time 1000 with server time 940 shows 60 seconds. The label is
                // written before the check, so the last value shown is zero or negative just
                // before the widget hides.
                timeLeft = saleDynamicModel.end_time - currentTime;
                timeLeftLabel.text = timeLeft.ToCronometer(ExtensionMethods.TIME_UNIT.SECOND, ExtensionMethods.TIME_UNIT.HOUR);
                yield return new WaitForSeconds(0.2f);
            }

            Hide();
        }
    }
}
