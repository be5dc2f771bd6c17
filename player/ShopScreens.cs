using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using zaltanix.idlecats;
using zaltanix.ui;
using MainMenu = zaltanix.idlecats.MainMenu;

namespace Player
{
    /// <summary>
    /// The idle game's shop, boosters, sales, videos, birds, welcome back, daily reward, quests and
    /// challenges as their prefabs hold them: the onClick calls set in the inspector on their
    /// buttons and on the main menu's buttons that open them, the buttons no field names (a
    /// popup's close, accept or claim button), and the challenge list's cell prefabs.
    /// </summary>
    public static partial class Scenes
    {
        static void WireShopScreens(List<BasicMenu> menus)
        {
            MainMenu main = menus.OfType<MainMenu>().First();
            OnClick(main.shopButton, main, "OnShopButtonClick");
            OnClick(main.questButton, main, "OnQuestButtonClick");
            OnClick(main.boosterInventoryButton, main, "OnBoosterInventoryButtonClick");
            PersistentCall.Add(main.videoButtonAnimator.gameObject.AddComponent<Button>().onClick, main, "OnVideoButtonClick");
            foreach (SaleButtonWidget sale in main.saleButtonWidgets)
                OnClick(sale, sale, "OnButtonClick");

            ShopPopup shop = menus.OfType<ShopPopup>().First();
            foreach (ShopWidget pack in shop.shopWidgets)
            {
                pack.transform.SetParent(shop.shopWidgetsLayoutObject.transform, false);
                OnClick(pack, pack, "OnButtonClick");
            }
            foreach (BoosterShopWidget booster in shop.boosterShopWidgets)
            {
                booster.transform.SetParent(shop.boosterShopWidgetsLayoutObject.transform, false);
                OnClick(booster.purchaseButton, booster, "OnButtonClick");
            }
            foreach (ShopTabButton tab in shop.tabButtons)
                OwnButton(tab);
            foreach (BoosterItemWidget item in menus.OfType<BoosterInventoryPopup>().First().boosterItemWidgets)
                OnClick(item.useButton, item, "OnButtonClick");

            SalePopup salePopup = menus.OfType<SalePopup>().First();
            OnClick(salePopup.buyButton, salePopup, "OnBuyButtonClick");
            MultiplyEarningsPopup video = menus.OfType<MultiplyEarningsPopup>().First();
            OnClick(video.watchMoreButton, video, "OnWatchMoreButtonClick");
            OnClick(video.claimButton, video, "OnClaimButtonClick");
            BirdVideoPopup bird = menus.OfType<BirdVideoPopup>().First();
            OnClick(NewButton(bird.gameObject, "acceptButton"), bird, "OnAcceptButtonClick");
            OnClick(NewButton(bird.gameObject, "cancelButton"), bird, "OnCancelButtonClick");
            WelcomeBackPopup welcome = menus.OfType<WelcomeBackPopup>().First();
            OnClick(welcome.multiplyButton, welcome, "OnMultiplyButtonClick");
            OnClick(NewButton(welcome.gameObject, "continueButton"), welcome, "OnContinueButtonClick");
            DailyRewardPopup daily = menus.OfType<DailyRewardPopup>().First();
            OnClick(NewButton(daily.gameObject, "claimButton"), daily, "OnClaimQuestClick");
            QuestPopup quest = menus.OfType<QuestPopup>().First();
            OnClick(quest.claimButton, quest, "OnClaimButtonClick");

            ChallengesScroller scroller = menus.OfType<ChallengesPopup>().First().challengesScroller;
            scroller.challengeWidgetPrefab = CellPrefab(scroller.challengeWidgetPrefab, cell =>
            {
                cell.challengeFruitWidgets = new ChallengeFruitWidget[FarmNames.Length];
                Blank(cell.gameObject);
            });
            OnClick(scroller.challengeWidgetPrefab.claimButton, scroller.challengeWidgetPrefab, "OnClaimButtonClick");
            scroller.completedChallengeWidgetPrefab = CellPrefab(scroller.completedChallengeWidgetPrefab, null);

            foreach (BasicMenu popup in menus.Where(m => m is ShopPopup || m is BoosterInventoryPopup || m is SalePopup
                || m is MultiplyEarningsPopup || m is QuestPopup || m is ChallengesPopup))
                OnClick(NewButton(popup.gameObject, "closeButton"), popup, "OnCloseButtonClick");
        }

        /// <summary>A button's onClick, as set in the inspector, to a method of a component.</summary>
        static void OnClick(BasicButton button, Object target, string method) => PersistentCall.Add(OwnButton(button).onClick, target, method);

        /// <summary>A button's Button on its own object, as in its prefab, in place of the placeholder child (a touch goes to the nearest handler).</summary>
        static Button OwnButton(BasicButton button)
        {
            if (button.button.gameObject != button.gameObject)
            {
                Engine.DestroyNow(button.button.gameObject);
                button.button = button.gameObject.AddComponent<Button>();
            }
            return button.button;
        }

    }
}
