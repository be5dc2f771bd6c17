/*
 * Plays the idle game's tutorials from StartIdle with tutorials on and follows each one through
 * the active state of its PlayMakerFSM. Tests force one tutorial to End so the next becomes
 * eligible, set money or farm values to meet that tutorial's condition, and step a frame so it
 * starts. Popups are driven by calling their handlers once shown, and RunUntil waits for the
 * machine to reach a named step before the next action.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using zaltanix.idlecats;
using zaltanix.input;
using zaltanix.tutorial;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The idle game's tutorials as a player goes through them.</summary>
    public class IdleTutorialTests : IdleGameTest
    {
        /// <summary>
        /// Active state name of the tutorial's state machine, used as its current step.
        /// </summary>
        private static string Step(TutorialController tutorial) => tutorial.GetComponent<PlayMakerFSM>().ActiveStateName;

        private static T Shown<T>() where T : zaltanix.ui.BasicMenu
        {
            // Returns the menu only while visible, so a hidden instance counts as not shown.
            T menu = Object.FindObjectOfType<T>();
            return menu != null && menu.isVisible ? menu : null;
        }

        [Fact]
        public void ANewPlayersMainTutorialLeadsFromStepToStepAndUndoesItsLocksAtTheEnd()
        {
            StartIdle(tutorials: true);
            IdleCatsTutorialController main = Game.mainTutorial;
            Assert.True(main.isRunning);
            Assert.Equal("Welcome to your farm! Tap the field to plant.", Shown<TutorialDialogMenu>().dialogLabel.text);
            // While the tutorial runs, the bottom UI is hidden.
            Assert.False(Menu.bottomUIWidget.activeSelf);
            Assert.NotNull(GameObject.Find("GameObjectPool/ob_flecha"));
            Assert.NotNull(GameObject.Find("MapController/Farm0/EmptyCrop1"));
            // The next crop slot exists but carries no dialog during the tutorial; at the end the
            // slot after it has one.
            Assert.Null(GameObject.Find("MapController/Farm0/EmptyCrop1/Dialog"));

            while (Farm(0).plants < 30) Tap("MapController/Farm0/Crop0");
            RunUntil(() => Step(main) == "BuildCrop");
            Assert.Equal(1, main.GetProgress());
            // The depot is locked at this step, so tapping it opens no popup.
            Tap("MapController/Farm0/ShippingDepot");
            Assert.Null(Shown<ShippingDepotPopup>());

            Tap("MapController/Farm0/CropHut");
            CropPopup crops = Shown<CropPopup>();
            // Money is set exactly to the second crop's price so it can be bought.
            Game.model.currentMoney = crops.cropWidgets[1].price;
            crops.OnCropWidgetClick(crops.cropWidgets[1]);
            // Buying the crop replaces its empty slot.
            Assert.Null(GameObject.Find("MapController/Farm0/EmptyCrop1"));
            crops.OnCloseButtonClick();
            RunUntil(() => Step(main) == "Depot");
            Tap("MapController/Farm0/ShippingDepot");
            Shown<ShippingDepotPopup>().OnCloseButtonClick();
            RunUntil(() => Step(main) == "Laboratory");
            Tap("MapController/Farm0/Laboratory");
            Shown<ResearchPopup>().OnCloseButtonClick();
            RunUntil(() => !main.isRunning);

            // At the end progress is the completed level, the locks are undone, the input filter
            // is off and the depot opens.
            Assert.Equal(TutorialController.COMPLETED_PROGRESS_LEVEL, main.GetProgress());
            Assert.True(Menu.bottomUIWidget.activeSelf && Menu.topButtonsWidget.activeSelf);
            Assert.Null(Shown<TutorialDialogMenu>());
            Assert.NotNull(GameObject.Find("MapController/Farm0/EmptyCrop2/Dialog"));
            Assert.False(Container.Resolve<FilteredInputModule>().isFilterEnabled);
            Tap("MapController/Farm0/ShippingDepot");
            Assert.NotNull(Shown<ShippingDepotPopup>());
        }

        [Fact]
        public void AStartedAgainTutorialResumesAtTheStepOfItsSavedProgress()
        {
            StartIdle(tutorials: true);
            // Saved progress 2 makes the restart resume at the Depot step with its dialog.
            Game.mainTutorial.SetProgress(2);

            Application.Quit();
            StartIdle(tutorials: true);

            Assert.Equal("Depot", Step(Game.mainTutorial));
            Assert.Equal("Tap the shipping depot to see your vehicles.", Shown<TutorialDialogMenu>().dialogLabel.text);
            Assert.False(Menu.bottomUIWidget.activeSelf);
        }

        [Fact]
        public void TheDiscoverTutorialStartsWhenTheFruitIsAffordableAndLetsOnlyThePlantButtonBeTouched()
        {
            StartIdle(tutorials: true);
            Game.mainTutorial.GetComponent<PlayMakerFSM>().SetState("End");
            // Money equal to the second fruit's discover price starts the discover tutorial.
            Game.model.currentMoney = Farm(0).staticModel.discover_prices[1];
            Engine.Step();
            Assert.Equal("Start", Step(Game.discoverTutorial));
            FilteredInputModule input = Container.Resolve<FilteredInputModule>();
            // The input filter lets only the plant bar be touched; the crop hut and another menu
            // button are refused.
            Assert.Equal("plantBarWidgets0", input.clickableObject);
            Tap("MapController/Farm0/CropHut");
            Assert.Null(Shown<CropPopup>());

            Assert.False(Pointer.Click(GameObject.Find("IdleUI/MainMenu/googlePlayButton/button")));
            Assert.True(Pointer.Click(GameObject.Find("IdleUI/MainMenu/plantBarWidgets0/button/button")));
            EvolutionPopup evolution = Shown<EvolutionPopup>();
            Assert.NotNull(evolution);
            RunUntil(() => Step(Game.discoverTutorial) == "Open");
            // Once the popup is open the filter is off.
            Assert.False(input.isFilterEnabled);
            evolution.OnCloseButtonClick();
            RunUntil(() => !Game.discoverTutorial.isRunning);

            // Once finished, the discover tutorial can't start again.
            Assert.False(Game.discoverTutorial.CanBeEnabled());
        }

        [Fact]
        public void TheEvolveTutorialGoesBackToItsFirstStepWhenThePopupIsClosedAndEndsWithTheEvolution()
        {
            StartIdle(tutorials: true);
            Game.mainTutorial.GetComponent<PlayMakerFSM>().SetState("End");
            Farm(0).fruitLevelDiscovered = 1;
            // A discovered fruit level 1 and money at the evolve price start the evolve tutorial.
            Game.model.currentMoney = Farm(0).staticModel.evolve_prices[1];
            Engine.Step();
            GameObject plantButton = GameObject.Find("IdleUI/MainMenu/plantBarWidgets0/button/button");

            Assert.True(Pointer.Click(plantButton));
            RunUntil(() => Step(Game.evolveTutorial) == "Open");
            // Closing the popup sends the tutorial back to Start, and a second open returns it to
            // Open.
            Shown<EvolutionPopup>().OnCloseButtonClick();
            RunUntil(() => Step(Game.evolveTutorial) == "Start");
            Assert.True(Pointer.Click(plantButton));
            RunUntil(() => Step(Game.evolveTutorial) == "Open");
            Shown<EvolutionPopup>().OnEvolveButtonClick();
            RunUntil(() => !Game.evolveTutorial.isRunning, 15f);

            // Evolving raises the farm to level 1.
            Assert.Equal(1, Farm(0).dynamicModel.level);
        }

        [Fact]
        public void ThePrestigeTutorialLeadsToTheFirstPrestigeWithItsExtraSeedsAndTheLastOneExplainsThem()
        {
            StartIdle(tutorials: true);
            Game.mainTutorial.GetComponent<PlayMakerFSM>().SetState("End");
            Farm(0).fruitLevelDiscovered = Farm(0).dynamicModel.level = 1;
            // 2e8 total money earned makes a prestige available; the expected seeds are read
            // before it.
            Game.model.totalMoneyEarned = 2e8;
            Engine.Step();
            Assert.Equal("Start", Step(Game.prestigeTutorial));
            double earned = Game.farmSystem.GetPrestigeEarned();

            Assert.True(Pointer.Click(GameObject.Find("IdleUI/MainMenu/prestigeButton/button")));
            RunUntil(() => Step(Game.prestigeTutorial) == "Open");
            Shown<PrestigePopup>().OnCloseButtonClick();
            RunUntil(() => Step(Game.prestigeTutorial) == "Start");
            Assert.True(Pointer.Click(GameObject.Find("IdleUI/MainMenu/prestigeButton/button")));
            RunUntil(() => Step(Game.prestigeTutorial) == "Open");
            Shown<PrestigePopup>().OnPrestigeButtonClick();
            Engine.Step();
            // The prestige asks for confirmation before it runs.
            Shown<ConfirmationPopup>().OnAcceptButtonClick();
            RunUntil(() => Shown<LabelPopup>() != null, 15f);

            // The first prestige adds the configured tutorial extra seeds to the seeds earned.
            Assert.Equal(earned + Game.gameStaticModel.GetGameConfig().tutorial_extra_infinity_seeds, Game.model.infinitySeeds);
            Assert.False(Game.prestigeTutorial.CanBeEnabled() || Game.endPrestigeTutorial.CanBeEnabled());
            Assert.Equal("Infinity seeds", Shown<LabelPopup>().title.text);
        }
    }
}
