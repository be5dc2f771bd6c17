using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using zaltanix.game.ui;
using zaltanix.idlecats;
using zaltanix.ui;
using MainMenu = zaltanix.idlecats.MainMenu;

namespace Player
{
    /// <summary>
    /// The buttons of the idle game's settings, quit, review and message dialogs, and the main
    /// menu's buttons that open them (settings, Google Play, prestige), as the scene's inspector
    /// sets their onClick; and the device's back key.
    /// </summary>
    public static partial class Scenes
    {
        static void WireDialogs(List<BasicMenu> menus)
        {
            menus.Add(MenuPrefab<ReviewPopup>(false));
            MainMenu main = menus.OfType<MainMenu>().Single();
            OnClick(NewButton(main.topButtonsWidget, "settingsButton"), main, "OnSettingsButtonClick");
            OnTap(main.googlePlayButton, main, "OnGooglePlayButtonClick");

            SettingsPopup settings = menus.OfType<SettingsPopup>().Single();
            OnTap(settings.musicCheckbox, settings, "OnMusicCheckboxClick");
            OnTap(settings.sfxCheckbox, settings, "OnSfxCheckboxClick");
            OnTap(settings.socialConnectButton, settings, "OnSocialConnectButtonClick");
            foreach (string name in new[] { "Contact", "RestorePurchases", "Close" })
            {
                OnClick(NewButton(settings.gameObject, name.Substring(0, 1).ToLowerInvariant() + name.Substring(1) + "Button"), settings, "On" + name + "ButtonClick");
            }
            ConfirmationPopup confirmation = menus.OfType<ConfirmationPopup>().Single();
            OnTap(confirmation.acceptButton, confirmation, "OnAcceptButtonClick");
            OnTap(confirmation.cancelButton, confirmation, "OnCancelButtonClick");
            foreach (BasicMenu menu in menus.Where(m => m is QuitPopup || m is ReviewPopup || m is LabelPopup))
            {
                WireAnswers(menu);
            }
            foreach (InfoWidget info in menus.SelectMany(m => m.GetComponentsInChildren<InfoWidget>(true)))
            {
                OnClick(info.clickBlocker, info, "OnClickBlockerClick");
            }
        }

        /// <summary>A dialog's accept button, and its later button unless it is a message.</summary>
        static void WireAnswers(BasicMenu menu)
        {
            OnClick(NewButton(menu.gameObject, "acceptButton"), menu, "OnAcceptButtonClick");
            if (!(menu is LabelPopup)) OnClick(NewButton(menu.gameObject, "laterButton"), menu, "OnLaterButtonClick");
        }

        static void WireSplashPopups(SplashScreen splash)
        {
            OnClick(NewButton(splash.loginFailPopup.gameObject, "acceptButton"), splash.loginFailPopup, "OnAcceptButtonClick");
            OnClick(NewButton(splash.forceUpdatePopup.gameObject, "acceptButton"), splash.forceUpdatePopup, "OnAcceptButtonClick");
        }

        static GameObject NewButton(GameObject parent, string name)
        {
            GameObject button = new GameObject(name, typeof(RectTransform));
            button.transform.SetParent(parent.transform, false);
            return button;
        }

        /// <summary>A click on the object calls the method, as a Button's onClick set in the inspector.</summary>
        static void OnClick(GameObject go, Object target, string method)
        {
            Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            PersistentCall.Add(button.onClick, target, method);
        }
    }
}
