/*
 * Plays the idle game's farm screens through typed commands such as "tap path" and "hold path
 * seconds", then checks money, farm model levels, labels and scene objects. Each test calls
 * StartIdle and usually sets Money to a known amount, so a purchase's cost can be read off.
 * InRange bounds allow for money being a double. The Theory tests fix the price, capacity and
 * prestige rules by table, and the single tests trace those same numbers through a real purchase.
 */
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Frameworks.Achievements.Systems;
using zaltanix.idlecats;
using zaltanix.ui;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The idle game's farm screens, reached and used by typed input as a player does, and the rules of their prices.</summary>
    public class IdleFarmScreensTests : IdleGameTest
    {
        /// <summary>
        /// The scroller prefixes end in "Cell " so that a cell index and child path can be
        /// appended.
        /// </summary>
        private const string Crops = "IdleUI/CropPopup/cropWidgets";
        private const string Vehicles = "IdleUI/ShippingDepotPopup/vehiclesScroller/enhancedScroller/Cell ";
        private const string Researches = "IdleUI/ResearchPopup/researchesScroller/enhancedScroller/Cell ";
        private const string Premium = "IdleUI/PremiumResearchPopup/researchesScroller/enhancedScroller/Cell ";

        /// <summary>
        /// Runs one command line and throws away its output; a command that cannot act throws, as
        /// the disabled-button test relies on.
        /// </summary>
        private static void Type(string line) => Commands.Execute(line, TextWriter.Null);

        /// <summary>
        /// Returns the first active object of the type without checking isVisible, so tests check
        /// visibility themselves where it matters.
        /// </summary>
        private static T Shown<T>() where T : BasicMenu => Object.FindObjectOfType<T>();

        private static double Money
        {
            get => Game.model.currentMoney;
            set => Game.model.currentMoney = value;
        }

        [Fact]
        public void TheCropHutSellsCropsAHeldButtonBuysAgainAndTheFullWarningOpensTheCrops()
        {
            StartIdle();
            Money = 10000;

            Type("tap MapController/Farm0/CropHut");
            // With one crop at level 0, crop 1 costs 100, so 10000 falls to 9900, and the new
            // crop's 50 plants bring the capacity to 100.
            Type("tap " + Crops + "1/upgradeButton/button");
            Assert.InRange(Money, 9900, 9901);
            Assert.Equal(new[] { 0, 0 }, Farm(0).dynamicModel.cropLevels);
            Assert.Equal("100", Shown<CropPopup>().maxCapacityLabel.text);
            Assert.Equal(2, Farm(0).managers.Count);

            // Holding crop 0's button for one second buys repeatedly, taking it from level 0 to 2
            // for about 2745.
            Type("hold " + Crops + "0/upgradeButton/button 1");
            Assert.Equal(new[] { 2, 0 }, Farm(0).dynamicModel.cropLevels);
            Assert.InRange(Money, 7150, 7160);
            Assert.True(GameObject.Find("MapController/Farm0/Crop0/TomatoPlants3").activeSelf);

            Type("tap IdleUI/CropPopup/closeButton/button");
            Engine.Run(1f);
            // Filling the plants to capacity and running a second lets the full warning appear on
            // the main menu.
            Farm(0).plants = Farm(0).maxPlants;
            Engine.Run(1f);
            Type("tap IdleUI/MainMenu/fullWarningWidgets0/button");
            Assert.True(Shown<CropPopup>().isVisible);
        }

        [Fact]
        public void TheShippingDepotSellsVehiclesThatCarryMore()
        {
            StartIdle();
            Money = 1000;

            Type("tap MapController/Farm0/ShippingDepot");
            Type("tap " + Vehicles + "1/emptyContainer/upgradeButton/button");

            // Beside one level-0 vehicle, vehicle 1 costs 150, and two vehicles of 30 give the
            // capacity of 60.
            Assert.InRange(Money, 850, 851);
            Assert.Equal(new[] { 0, 0 }, Farm(0).dynamicModel.vehicleLevels);
            Assert.Equal(60, Farm(0).vehicleCapacity);
            Assert.Equal("Vehicles 2/4", Shown<ShippingDepotPopup>().title.text);
            Assert.True(GameObject.Find("MapController/Farm0/ShippingDepot/Vehicle1").activeSelf);

            Money = 10000;
            // A 0.55 second hold raises vehicle 1 by one level.
            Type("hold " + Vehicles + "1/emptyContainer/upgradeButton/button 0.55");
            Assert.Equal(new[] { 0, 1 }, Farm(0).dynamicModel.vehicleLevels);
        }

        [Fact]
        public void TheSiloBuildsASiloAndTheUnpaidProLicenceGrantsNothing()
        {
            StartIdle();
            Money = 10000;

            Type("tap MapController/Silo0");
            Type("tap IdleUI/SilosPopup/buildSiloButton/button");
            // With one silo built, a second costs 10K and uses all 10000. Two silos allow 7200
            // seconds, shown as 2 Hours.
            Assert.InRange(Money, 0, 1);
            Assert.Equal(2, Game.model.silos.silos);
            Assert.Equal(7200, Game.GetTotalSilosDuration());
            Assert.Equal("2 Hours", Shown<SilosPopup>().maxAwayTimeLabel.text);
            Assert.True(GameObject.Find("MapController/Silo1").activeSelf);

            Type("tap IdleUI/SilosPopup/proLicenseWidget/buyLicenseButton/button");
            // The pro licence purchase is never paid, so after the wait popup closes the level
            // stays 0 and the label stays standard.
            RunUntil(() => Object.FindObjectOfType<WaitPopup>() == null);
            Assert.Equal(0, Game.model.GetResearchByTemplateId("PRO_LICENSE").level);
            Assert.Equal("Standard License", Shown<SilosPopup>().licenseNameLabel.text);
        }

        [Fact]
        public void TheLaboratoryResearchesWithMoneyInTheModeChosenAndKeepsALockedTierLocked()
        {
            StartIdle();
            Money = 1000;

            Type("tap MapController/Farm0/Laboratory");
            // Cell 2 is FERTILIZER, whose first level costs 100 and gives a fruits multiplier of
            // 0.1.
            Type("tap " + Researches + "2/upgradeButton/button");
            ResearchModel fertilizer = Farm(0).researches.Find(r => r.templateId == "FERTILIZER");
            Assert.Equal(1, fertilizer.level);
            Assert.InRange(Money, 900, 901);
            Assert.Equal(0.1f, Farm(0).fruitsMultiplier);
            Assert.Equal("9", GameObject.Find(Researches + "4").GetComponent<ResearchTierCellView>().researchRequiredLabel.text);
            // Cell 0 costs 500 and leaves 400, too little for its next level, so its disabled
            // button shows.
            Type("tap " + Researches + "0/upgradeButton/button");
            Assert.Equal(30, Farm(0).plantsIncreasePerMin);
            Assert.InRange(Money, 400, 401);
            Assert.True(GameObject.Find(Researches + "0/disabledUpgradeButton").activeSelf);

            Type("tap IdleUI/ResearchPopup/researchModeTabButtons1/button");
            // The chosen mode is stored in PlayerPrefs under ResearchMode, and the buttons then
            // offer "+10 " levels at a time.
            Assert.Equal(1, PlayerPrefs.GetInt("ResearchMode"));
            Assert.StartsWith("+10 ", GameObject.Find(Researches + "3").GetComponent<ResearchCellView>().disabledUpgradeButton.label.text);

            // Even with a million, cell 5 has no upgrade button and cell 4 shows its requirement,
            // so money alone does not open a locked tier.
            Money = 1e6;
            Engine.Step();
            Assert.Null(GameObject.Find(Researches + "5/upgradeButton/button"));
            Assert.True(GameObject.Find(Researches + "4/researchRequiredWidget").activeSelf);
        }

        [Fact]
        public void PremiumResearchWithGemsBringsTheMayorAndAnUnpaidInAppGrantsNothing()
        {
            StartIdle();

            Type("tap IdleUI/MainMenu/bottomUIWidget/premiumResearchButton/button");
            Type("tap " + Premium + "3/premiumResearchWidgets1/upgradeButton/button");
            ResearchModel townHall = Game.model.GetResearchByTemplateId("FRIEND_TOWNHALL");
            // The premium level arrives asynchronously, so the test waits for level 1 before it
            // checks the mayor and the 0.1 research cost multiplier.
            RunUntil(() => townHall.level == 1);
            Assert.NotNull(Farm(0).mayor);
            Assert.Equal(0.1f, Farm(0).researchCostMultiplier);
            RunUntil(() => Menu.gemsLabel.text == "0");

            Type("tap " + Premium + "5/premiumResearchWidgets0/priceButton/button");
            // The in-app purchase is never paid, so once the wait popup closes the research stays
            // at 0 and no upgrade effect plays.
            RunUntil(() => Object.FindObjectOfType<WaitPopup>() == null);
            Assert.Equal(0, Game.model.GetResearchByTemplateId("research_pure_water").level);
            Assert.Null(GameObject.Find(Premium + "5/premiumResearchWidgets0/FX_UpgradePremiumButton"));
        }

        [Fact]
        public void ThePlantButtonDiscoversAFruitThenEvolvesTheFarmToIt()
        {
            StartIdle();
            Money = 25000;

            // Discovering the next fruit costs 5000 of the 25000. Evolving into it then costs the
            // other 20000 and sets the fruit value to 20.
            Type("tap IdleUI/MainMenu/plantBarWidgets0/button/button");
            Type("tap IdleUI/EvolutionPopup/evolveButton/button");
            Assert.Equal(1, Farm(0).fruitLevelDiscovered);
            Assert.InRange(Money, 20000, 20001);
            Assert.Equal("Cherry Tomato", Shown<EvolutionPopup>().fruitNameLabel.text);

            Type("tap IdleUI/EvolutionPopup/evolveButton/button");
            Assert.Equal(1, Farm(0).dynamicModel.level);
            Assert.InRange(Money, 0, 1);
            Assert.Equal(20f, Farm(0).fruitValue);
            Assert.True(Container.Resolve<IAchievementSystem>().IsUnlocked("IAT_AC_29"));
            // The evolution loading screen shows the new fruit's name, and the game is enabled
            // again within 8 seconds.
            RunUntil(() => Shown<EvolutionLoadingScreen>() != null, 8f);
            Assert.Equal("Cherry Tomato", Shown<EvolutionLoadingScreen>().fruitNameLabel.text);
            RunUntil(() => Shown<EvolutionLoadingScreen>() == null && Game.isEnabled, 8f);
        }

        [Fact]
        public void TheNextFarmsSiteSellsTheFarmWithAPrestigeIntoIt()
        {
            StartIdle();
            Money = 1e6;

            // Building farm 1 spends the whole million and grants 50 infinity seeds through the
            // prestige it brings. The game re-enables after the prestige loading screen.
            Type("tap MapController/BuildFarm1");
            Type("tap IdleUI/BuyFarmPopup/buildButton/button");

            Assert.NotNull(Farm(1));
            Assert.InRange(Money, 0, 1);
            Assert.Equal(50, Game.model.infinitySeeds);
            RunUntil(() => Shown<PrestigeLoadingScreen>() != null);
            RunUntil(() => Shown<PrestigeLoadingScreen>() == null && Game.isEnabled, 10f);
            Assert.True(GameObject.Find("MapController/Farm1").activeSelf);
            Assert.True(Menu.plantBarWidgets[1].gameObject.activeSelf);
        }

        [Fact]
        public void APrestigeConfirmedResetsTheFarmsForInfinitySeedsAndIsSaved()
        {
            StartIdle();
            // A new player's prestige waits for its tutorial, which StartIdle marks done.
            Game.model.SetTutorialProgress(Game.prestigeTutorial.progressId, 0);
            Type("tap IdleUI/MainMenu/prestigeButton/button");
            // With the tutorial not done, the popup shows its goal widget and no prestige frame.
            Assert.True(Shown<PrestigePopup>().goalWidget.activeSelf);
            Assert.Null(GameObject.Find("IdleUI/PrestigePopup/prestigeFrameObject"));
            Type("tap IdleUI/PrestigePopup/closeButton/button");
            Engine.Run(1f);

            Game.model.infinitySeeds = 10;
            // 4e6 earned is 4 millions, whose root gives 2 seeds, shown as "2" and added to 10 to
            // make 12.
            Game.model.totalMoneyEarned = 4e6;
            // The extra crop shows that the prestige resets crop levels to a single level-0 crop.
            Farm(0).dynamicModel.cropLevels.Add(0);
            Type("tap IdleUI/MainMenu/prestigeButton/button");
            Assert.Equal("2", Shown<PrestigePopup>().prestigeEarnedLabel.text);
            Type("tap IdleUI/PrestigePopup/prestigeFrameObject/prestigeButton/button");
            Type("tap IdleUI/ConfirmationPopup/acceptButton/button");

            Assert.Equal(12, Game.model.infinitySeeds);
            Assert.Equal(new[] { 0 }, Farm(0).dynamicModel.cropLevels);
            // The new seed count is already in the local save when it is read right after the
            // confirmation.
            Assert.Equal(12, Container.Resolve<SaveSystem>().LoadLocalSave().infinitySeeds);
            RunUntil(() => Shown<PrestigeLoadingScreen>() != null);
            Assert.Equal("+2", Shown<PrestigeLoadingScreen>().seedsEarnedLabel.text);
        }

        [Fact]
        public void APurchaseWithTooLittleMoneyShowsItsButtonDisabledAndChangesNothing()
        {
            StartIdle();
            Money = 50;
            Type("tap MapController/Farm0/CropHut");
            CropWidget crop = Shown<CropPopup>().cropWidgets[1];

            Assert.True(crop.disabledUpgradeButton.gameObject.activeSelf);
            // The typed tap on the hidden upgrade button throws, and calling the click handler
            // directly must still change nothing while 50 is below the price of 100.
            Assert.Throws<System.ArgumentException>(() => Type("tap " + Crops + "1/upgradeButton/button"));
            crop.OnUpgradeButtonClick();
            Assert.Equal(new[] { 0 }, Farm(0).dynamicModel.cropLevels);
            Assert.InRange(Money, 50, 51);
        }

        /// <summary>
        /// Each row gives crop levels, the plant capacity they give and the price shown on crop
        /// widget 1. One crop at level 0, for example, holds 50 plants and the second crop costs
        /// 100, the price the tap test pays.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0 }, 50, 100)]
        [InlineData(new[] { 0, 0 }, 100, 250)]
        [InlineData(new[] { 1, 0 }, 200, 500)]
        [InlineData(new[] { 4, 1 }, 5150, 2500)]
        public void ACropCostsItsNextLevelsPriceForTheCropsAtThatLevelAndHoldsItsLevelsPlants(int[] levels, double maxPlants, double price)
        {
            StartIdle();
            Farm(0).dynamicModel.cropLevels.Clear();
            Farm(0).dynamicModel.cropLevels.AddRange(levels);
            // Capacity is derived from the levels, so it must be recomputed after they are
            // replaced directly, or maxPlants would keep StartIdle's value.
            Game.farmSystem.RefreshMaxPlants(Farm(0));

            Type("tap MapController/Farm0/CropHut");

            Assert.Equal(maxPlants, Farm(0).maxPlants);
            Assert.Equal(price, Shown<CropPopup>().cropWidgets[1].price);
        }

        /// <summary>
        /// Each row gives vehicle levels, total capacity and the price on cell 1: two level-0
        /// vehicles carry 60, 30 each, and raising one to level 1 lifts the total to 130.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0 }, 30, 150)]
        [InlineData(new[] { 0, 0 }, 60, 300)]
        [InlineData(new[] { 1, 0 }, 130, 600)]
        public void AVehicleCostsItsNextLevelsPriceForTheVehiclesAtThatLevelAndCarriesItsLevelsFruit(int[] levels, double capacity, double price)
        {
            StartIdle();
            Farm(0).dynamicModel.vehicleLevels.Clear();
            Farm(0).dynamicModel.vehicleLevels.AddRange(levels);
            // As with crops, capacity is recomputed after the levels are replaced directly.
            Game.farmSystem.RefreshVehicleCapacity(Farm(0));

            Type("tap MapController/Farm0/ShippingDepot");

            Assert.Equal(capacity, Farm(0).vehicleCapacity);
            Assert.Equal(price, GameObject.Find(Vehicles + "1").GetComponent<VehicleCellView>().price);
        }

        /// <summary>
        /// Each row sets how many silos are built and the price text of the next one: 1 built gives
        /// 10K and 2 give 100K.
        /// </summary>
        [Theory]
        [InlineData(1, "10K")]
        [InlineData(2, "100K")]
        public void ASiloCostsThePriceOfTheSilosBuilt(int silos, string price)
        {
            StartIdle();
            Game.model.silos.silos = silos;

            Type("tap MapController/Silo0");

            Assert.Equal(price, Shown<SilosPopup>().disabledBuildSiloButton.label.text);
        }

        /// <summary>
        /// Each row gives total money earned and the seeds a prestige earns, the square root of the
        /// millions rounded down. For example, 999999 is under one million and gives 0, 4e6 gives
        /// 2, and 1e8 gives 10.
        /// </summary>
        [Theory]
        [InlineData(999999, 0)]
        [InlineData(1e6, 1)]
        [InlineData(4e6, 2)]
        [InlineData(1e8, 10)]
        public void APrestigeEarnsTheRootOfTheMillionsEarnedSinceTheLast(double earned, double seeds)
        {
            StartIdle();
            Game.model.totalMoneyEarned = earned;

            Assert.Equal(seeds, Game.farmSystem.GetPrestigeEarned());
        }
    }
}
