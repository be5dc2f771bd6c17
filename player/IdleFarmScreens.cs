/*
 * Wires the idle game's farm popups. FarmScreens finds each popup in the menu list by type through
 * Popup, which also adds its close button. It binds taps with OnTap or with new buttons from
 * Button, moves existing objects under their containers with Under, and swaps scroller cell
 * placeholders for fresh prefabs from CellPrefab. Button builds on NewButton and Blank, and
 * Repeating adds pointer down, up and exit triggers beside the tap.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using zaltanix.idlecats;
using zaltanix.ui;
using MainMenu = zaltanix.idlecats.MainMenu;

namespace Player
{
    /// <summary>
    /// The idle game's farm screens as their prefabs lay them out: the buttons' calls (a tap on
    /// PATH/button runs them; the upgrade buttons of crops and vehicles repeat while held), what
    /// each container holds, and the scrollers' cell prefabs. Also the main menu's buttons that open
    /// these screens.
    /// </summary>
    public static partial class Scenes
    {
        static void FarmScreens(List<BasicMenu> menus)
        {
            // First takes the first MainMenu and throws if the list has none.
            MainMenu main = menus.OfType<MainMenu>().First();
            OnTap(main.prestigeButton, main, "OnPrestigeButtonClick");
            Button(main.bottomUIWidget, "researchButton", main, "OnResearchButtonClick");
            Button(main.bottomUIWidget, "premiumResearchButton", main, "OnPremiumResearchButtonClick");
            foreach (FullWarningWidget warning in main.fullWarningWidgets)
                OnTap(warning, warning, "OnFullWarningWidgetButtonClick");

            CropPopup crops = Popup<CropPopup>(menus);
            foreach (CropWidget widget in crops.cropWidgets)
            {
                // Level and next-capacity labels move into the built container and keep their
                // local layout.
                Under(widget.builtContainer, widget.levelLabel, widget.nextLevelCapacityLabel);
                Repeating(widget.upgradeButton, widget);
            }

            ShippingDepotPopup depot = Popup<ShippingDepotPopup>(menus);
            // The scroller's placeholder cell is destroyed and replaced by a new VehicleCellView
            // prefab laid out here. The upgrade button goes under the empty container and also
            // repeats while held.
            depot.vehiclesScroller.cellViewPrefab = CellPrefab<VehicleCellView>(depot.vehiclesScroller.cellViewPrefab, cell =>
            {
                Under(cell.builtContainer, cell.levelLabel, cell.nextLevelCapacityLabel);
                Under(cell.emptyContainer, cell.icon, cell.capacityLabel, cell.upgradeButton, cell.disabledUpgradeButton, cell.completedIconObject);
                Repeating(cell.upgradeButton, cell);
            });

            SilosPopup silos = Popup<SilosPopup>(menus);
            OnTap(silos.buildSiloButton, silos, "OnBuildSiloButtonClick");
            Under(silos.proLicenseWidget, silos.buyLicenseButton, silos.proLicenseDescriptionLabel);
            OnTap(silos.buyLicenseButton, silos, "OnBuyLicenseButtonClick");

            ResearchPopup research = Popup<ResearchPopup>(menus);
            // Labels are set by index, so the loop needs at most three tab buttons: the first
            // reads x1, the second x10 and the third Max.
            string[] modes = { "x1", "x10", "Max" };
            for (int i = 0; i < research.researchModeTabButtons.Length; i++)
                research.researchModeTabButtons[i].label.text = modes[i];
            ResearchesScroller researches = research.researchesScroller;
            // Manager and plain research cells both send upgrade taps to OnButtonClick, while the
            // tier cell only moves its label under its widget.
            researches.managerResearchCellView = CellPrefab<ManagerResearchCellView>(researches.managerResearchCellView,
                cell => OnTap(cell.upgradeButton, cell, "OnButtonClick"));
            researches.researchCellView = CellPrefab<ResearchCellView>(researches.researchCellView,
                cell => OnTap(cell.upgradeButton, cell, "OnButtonClick"));
            researches.researchTierCellView = CellPrefab<ResearchTierCellView>(researches.researchTierCellView,
                cell => Under(cell.researchRequiredWidget, cell.researchRequiredLabel));

            PremiumResearchesScroller premium = Popup<PremiumResearchPopup>(menus).researchesScroller;
            // The description cell needs no layout, so null is passed and CellPrefab skips that
            // step.
            premium.premiumDescription = CellPrefab<PremiumDescriptionCellView>(premium.premiumDescription, null);
            premium.premiumResearchRow = CellPrefab<PremiumResearchRowCellView>(premium.premiumResearchRow, row =>
            {
                // The row gets a fresh two-slot array before Blank runs on it. The loop then wires
                // whatever widgets the array holds, with both buttons of each calling
                // OnButtonClick.
                row.premiumResearchWidgets = new PremiumResearchWidget[2];
                Blank(row.gameObject);
                foreach (PremiumResearchWidget widget in row.premiumResearchWidgets)
                {
                    OnTap(widget.upgradeButton, widget, "OnButtonClick");
                    OnTap(widget.priceButton, widget, "OnButtonClick");
                    Under(widget.levelBar, widget.levelBarFill);
                }
            });

            EvolutionPopup evolution = Popup<EvolutionPopup>(menus);
            evolution.previousFruitValue = FruitValue(evolution, "previousFruitValue");
            evolution.currentFruitValue = FruitValue(evolution, "currentFruitValue");
            OnTap(evolution.evolveButton, evolution, "OnEvolveButtonClick");
            // Each evolve title moves under its own button, for the enabled and the disabled
            // button alike.
            Under(evolution.evolveButton, evolution.evolveButtonTitle);
            Under(evolution.disabledEvolveButton, evolution.disabledEvolveButtonTitle);
            Button(evolution, "leftArrowButton", evolution, "OnLeftArrowButtonClick");
            Button(evolution, "rightArrowButton", evolution, "OnRightArrowButtonClick");

            BuyFarmPopup buyFarm = Popup<BuyFarmPopup>(menus);
            OnTap(buyFarm.buildButton, buyFarm, "OnBuildButtonClick");

            PrestigePopup prestige = Popup<PrestigePopup>(menus);
            // The earned label and both prestige buttons move into the prestige frame.
            Under(prestige.prestigeFrameObject, prestige.prestigeEarnedLabel, prestige.prestigeButton, prestige.disabledPrestigeButton);
            Under(prestige.goalWidget, prestige.goalDescriptionLabel);
            OnTap(prestige.prestigeButton, prestige, "OnPrestigeButtonClick");
        }

        /// <summary>A popup of the list with its close button.</summary>
        static T Popup<T>(List<BasicMenu> menus) where T : BasicMenu
        {
            // Every popup fetched here gets a closeButton child calling its OnCloseButtonClick,
            // and First throws if the type is absent.
            T popup = menus.OfType<T>().First();
            Button(popup, "closeButton", popup, "OnCloseButtonClick");
            return popup;
        }

        /// <summary>What a tap on the button does, as the inspector sets it: the target's method.</summary>
        static void OnTap(BasicButton button, Object target, string method) => PersistentCall.Add(button.button.onClick, target, method);

        static BasicButton Button(Component parent, string name, Object target, string method) => Button(parent.gameObject, name, target, method);

        static BasicButton Button(GameObject parent, string name, Object target, string method)
        {
            // The button object is made under the parent, given a BasicButton and blanked, and
            // only then wired through OnTap.
            GameObject go = NewButton(parent, name);
            BasicButton button = go.AddComponent<BasicButton>();
            Blank(go);
            OnTap(button, target, method);
            return button;
        }

        /// <summary>An upgrade button that buys on a tap and, held half a second, again every tenth of a second.</summary>
        static void Repeating(BasicButton button, MonoBehaviour widget)
        {
            OnTap(button, widget, "OnUpgradeButtonClick");
            // The triggers go on the inner Button's GameObject, and each entry calls the widget
            // method named for its pointer event.
            EventTrigger trigger = button.button.gameObject.AddComponent<EventTrigger>();
            foreach ((EventTriggerType type, string method) in new[] { (EventTriggerType.PointerDown, "OnButtonPointerDown"),
                (EventTriggerType.PointerUp, "OnButtonPointerUp"), (EventTriggerType.PointerExit, "OnButtonPointerExit") })
            {
                EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
                PersistentCall.Add(entry.callback, widget, method);
                trigger.triggers.Add(entry);
            }
        }

        static void Under(Component parent, params Object[] children) => Under(parent.gameObject, children);

        static void Under(GameObject parent, params Object[] children)
        {
            foreach (Object child in children)
                ((child as GameObject)?.transform ?? ((Component)child).transform).SetParent(parent.transform, false);
        }

        /// <summary>A scroller's cell prefab in place of the placeholder that stood for it: blank, then laid out.</summary>
        static T CellPrefab<T>(T placeholder, System.Action<T> layout) where T : MonoBehaviour
        {
            // The placeholder's GameObject is destroyed at once, so the caller must store the
            // returned cell in place of the old reference.
            Object.DestroyImmediate(placeholder.gameObject);
            GameObject root = new GameObject(typeof(T).Name, typeof(RectTransform));
            T cell = root.AddComponent<T>();
            // Blank runs before layout, so layout sees the cell as Blank left it, and MakePrefab
            // runs last, after layout.
            Blank(root);
            layout?.Invoke(cell);
            Engine.MakePrefab(root);
            return cell;
        }

        static EvolutionPopup.ValueDisplay FruitValue(EvolutionPopup popup, string name)
        {
            // The display sits under the popup with its local layout kept, and it holds the value
            // label and icon children that the returned ValueDisplay points to.
            GameObject display = new GameObject(name, typeof(RectTransform));
            display.transform.SetParent(popup.transform, false);
            return new EvolutionPopup.ValueDisplay
            {
                ValueLabel = Child<TextMeshProUGUI>(display, "value"),
                Icon = Child<Image>(display, "icon"),
            };
        }
    }
}
