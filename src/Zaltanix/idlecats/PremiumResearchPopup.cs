/*
 * Shows the list of premium researches and handles a tap on one of them. When the popup opens, it
 * registers its click handler on the scroller and shows the scroller. The scroller is hidden only
 * after the out animation has finished. A tap follows one of two paths, chosen by the research's
 * static model. In-app researches go through the purchase system behind a wait popup. Other
 * researches send a level-up call stamped with server time. Both success paths refresh the game
 * controller's premium researches, then every farm's research of that type, then the widget and
 * the scroller.
 */
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base;
using Zaltanix.Core.Game.Base.Builders.Components;
using Zaltanix.Core.Game.Controllers.Scenes;
using Zaltanix.Core.Game.Managers.Pools;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.SaveSystem;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.entities;
using zaltanix.ui;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using MenuProvider = zaltanix.ui.MenuProvider;

namespace zaltanix.idlecats
{
    public class PremiumResearchPopup : IdleCatsBasicPopup
    {
        [Zenject.Inject] private CharacterSystem _characterSystem;
        [Zenject.Inject] private FarmSystem _farmSystem;
        [Zenject.Inject] private DiContainer _zenject;
        public Image topFrame;
        [Zenject.Inject] private ServerTimeController _serverTimeController;
        [Zenject.Inject] private GameController _gameController;

        [Zenject.Inject] private zaltanix.inapp.InAppSystem _inAppSystem;
        [Zenject.Inject] private GameStaticModel _gameStaticModel;

        [Zenject.Inject] private IAnalyticsProvider _analyticsProvider;

        [Zenject.Inject] private MenuProvider _menuProvider;

        public PremiumResearchesScroller researchesScroller;

        public void OnInAnimationStart()
        {
            // The handler is registered again on every open, before the scroller is shown.
            researchesScroller.SetClickCallback(OnPremiumResearchWidgetClick);
            researchesScroller.Show();
        }
        
        public void OnOutAnimationStart()
        {
            
        }

        public void OnOutAnimationFinish()
        {
            // The list is hidden only once the out animation is done, so it stays visible while
            // the popup animates away.
            researchesScroller.Hide();
        }

        private void OnPremiumResearchWidgetClick(PremiumResearchWidget premiumResearchWidget)
        {
            var research = premiumResearchWidget.researchModel;
            // The type is captured before any call is sent, because both asynchronous callbacks
            // use it to refresh the farms.
            var researchType = research.type;
            if (research.staticModel.is_in_app)
            {
                // The wait popup stays up until the purchase callback hides it. The callback runs
                // whatever the result; only a delivered purchase (1) shows the upgrade effect.
                ShowWaitPopup();
                // The in-app product is looked up by the in_app id held in the research's static
                // model.
                var inApp = _gameStaticModel.GetInApp(research.staticModel.in_app);
                _inAppSystem.Purchase(inApp, "PREMIUM_RESEARCH", (call) =>
                {
                    // ShowWaitPopup keeps no reference to the wait popup, so it is fetched again
                    // by name to hide it.
                    var waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
                    waitPopup.Hide();
                    _gameController.RefreshPremiumResearches();
                    RefreshResearches(researchType);
                    premiumResearchWidget.Refresh();
                    if (call.result == 1)
                    {
                        premiumResearchWidget.ShowUpgradeFx();
                    }
                    // The widget is marked processed on every purchase result, delivered or not.
                    premiumResearchWidget.SetProcessed();
                    researchesScroller.RefreshResearches();
                });
            }
            else
            {
                // A fresh call object is resolved from the container on each tap. Its templateId
                // and time are filled in before Call is made.
                var call = _zenject.Resolve<CallLevelUpPremium>();
                call.templateId = research.staticModel.id;
                call.time = _serverTimeController.Time;
                // The price and resource id are read before the call is sent, so the analytics
                // event reports the price at the moment of the tap. The int cast drops any
                // fraction, so a price of 12.9 is reported as 12.
                var resourceAmount = (int) research.GetPrice();
                var resourceId = _gameStaticModel.GetPremiumResourceId();

                call.Call((callObject) =>
                {
                    // The game-wide premium research data is refreshed first. The per-farm
                    // research, the widget and the scroller are refreshed after it.
                    _gameController.RefreshPremiumResearches();
                    RefreshResearches(researchType);
                    premiumResearchWidget.Refresh();
                    premiumResearchWidget.ShowUpgradeFx();
                    premiumResearchWidget.SetProcessed();
                    researchesScroller.RefreshResearches();
                    // Each successful non-purchase level-up adds 1 to EPIC_AMOUNT quest progress.
                    // The in-app path never does this.
                    _gameController.IncreaseQuestProgress(LocalQuestModel.eType.EPIC_AMOUNT, 1);

                    // This check runs after the refreshes above. Only a research that now reads
                    // level 1 creates characters. Farms that already have the matching character
                    // are skipped, so no farm gets a second one.
                    if (research.level == 1)
                    {
                        switch (research.templateId)
                        {
                            case "FRIEND_TOWNHALL":
                                for (var index = 0; index < _farmSystem.modelManager.models.Count; index++)
                                {
                                    var farm = _farmSystem.modelManager.models[index];
                                    if (farm.mayor == null)
                                    {
                                        _characterSystem.CreateMayor(farm);
                                    }
                                }

                                break;
                            case "MECHANIC":
                                for (var index = 0; index < _farmSystem.modelManager.models.Count; index++)
                                {
                                    var farm = _farmSystem.modelManager.models[index];
                                    if (farm.mechanic == null)
                                    {
                                        _characterSystem.CreateMechanic(farm);
                                    }
                                }
                                break;
                            case "SCIENTIFIC":
                                for (var index = 0; index < _farmSystem.modelManager.models.Count; index++)
                                {
                                    var farm = _farmSystem.modelManager.models[index];
                                    if(farm.scientist == null)
                                    {
                                        _characterSystem.CreateScientist(farm);
                                    }
                                }
                                break;
                        }
                    }

                    // The subtraction event uses the amount and resource id captured before the
                    // call.
                    _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Substraction,
                        "Research", research.templateId,
                        resourceAmount, resourceId));
                }, (callObject) => { Debug.LogError("ERROR LEVELING UP errorCode: " + callObject.errorCode); });
            }
        }

        /// <summary>
        /// Asks the farm system to refresh one research type on every farm. With no farms it does
        /// nothing.
        /// </summary>
        private void RefreshResearches(ResearchStaticModel.eResearchType researchType)
        {
            IList<FarmModel> farms = _farmSystem.modelManager.models;
            for (int index = 0; index < farms.Count; index++)
            {
                FarmModel farm = farms[index];
                _farmSystem.RefreshResearch(farm, researchType);
            }
        }
        
        private void ShowWaitPopup()
        {
            var waitPopup = _menuProvider.GetMenuNow<WaitPopup>("WaitPopup");
            // The description is set before Show, so the popup opens with the purchase-wait text.
            waitPopup.SetDescriptionText(Language.Get("ME_WAIT_PURCHASE_DESC", "MESSAGES"));
            waitPopup.Show();
        }
    }
}
