/*
 * Runs the idle game from StartIdle and checks its start state, money and plant growth, crop taps,
 * music, saving and restarting, and the earnings formula and save choice. Timed checks run the
 * engine for a set time and compare within a small range, since every frame adds earnings. The
 * save tests quit and start again, restart the kernel or relaunch against a server whose state
 * file persists, and compare the restored farm with what was changed before. The save choice
 * theory reaches a non-public method by reflection and feeds it pairs of hand-built saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Core.Game.Audio;
using zaltanix;
using zaltanix.idlecats;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The idle game's start, earnings, taps, music and save, as the player runs them.</summary>
    public class IdleTests : IdleGameTest
    {
        /// <summary>
        /// Path of the first crop on the first farm, tapped by several tests.
        /// </summary>
        private const string Crop = "MapController/Farm0/Crop0";

        [Fact]
        public void NewPlayerStartsFromTheStarterSaveAndTheMainMenuShowsMoneyEarningsAndGems()
        {
            StartIdle();

            // At start the game runs at 60 fps and keeps the screen awake.
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Single(Game.farmSystem.modelManager.models);
            Assert.Equal(new[] { 0 }, Farm(0).dynamicModel.cropLevels);
            Assert.Equal("50", Menu.gemsLabel.text);
            // ToPerSecondUnit returns the number text and gives its unit through the out value,
            // which has its own label.
            Assert.Equal(Game.model.moneyEarnings.ToPerSecondUnit(out string unit), Menu.moneyEarningsLabel.text);
            Assert.Equal(unit, Menu.moneyEarningsUnitLabel.text);
            Assert.True(Game.model.moneyEarnings > 0);
            Assert.Equal(Game.model.currentMoney.ToLongUnit(out _), Menu.moneyLabel.text);
        }

        [Fact]
        public void MoneyGrowsByTheEarningsAndThePlantsGrow()
        {
            StartIdle();
            double money = Game.model.currentMoney, earnings = Game.model.moneyEarnings, plants = Farm(0).plants;
            string plantsShown = Menu.plantBarWidgets[0].plantsLabel.text;

            Engine.Run(60f);

            double earned = Game.model.currentMoney - money;
            // 60 s earns 60 times the per-second earnings within 1%; the upper bound uses earnings
            // read after the run in case they grew meanwhile.
            Assert.InRange(earned, earnings * 60 * 0.99, Game.model.moneyEarnings * 60 * 1.01);
            Assert.True(Farm(0).plants > plants + 5);
            Assert.NotEqual(plantsShown, Menu.plantBarWidgets[0].plantsLabel.text);
            Assert.Equal(Game.model.currentMoney.ToLongUnit(out _), Menu.moneyLabel.text);
        }

        [Fact]
        public void ATapAddsAPlantHoldingAddsMoreAndATapWhileFilteredIsRefused()
        {
            StartIdle();
            double plants = Farm(0).plants;

            Tap(Crop);
            // One tap adds one plant, with 0.1 allowed for growth during the frame.
            Assert.InRange(Farm(0).plants, plants + 1, plants + 1.1);
            Assert.True(Farm(0).tapValueMultiplier > 1f);

            plants = Farm(0).plants;
            Hold(Crop, 2f);
            // Two seconds of holding add at least six plants.
            Assert.True(Farm(0).plants >= plants + 6, "held: " + (Farm(0).plants - plants));

            // A collider on the Gameplay layer held for a second, to run a hold that misses the
            // crop; nothing is asserted about it.
            GameObject lawn = new GameObject("Lawn") { layer = LayerMask.NameToLayer("Gameplay") };
            lawn.AddComponent<Collider>();
            Hold("Lawn", 1f);

            // Filtering selection to INVALID makes the crop refuse taps, so plants grow by at most
            // 0.1.
            Container.Resolve<SelectSystem>().Filter(SelectController.eType.INVALID, 0);
            plants = Farm(0).plants;
            Tap(Crop);
            Assert.InRange(Farm(0).plants, plants, plants + 0.1);
        }

        [Fact]
        public void TheMusicPlaysTheMainTheme()
        {
            StartIdle();

            AudioSource music = Object.FindObjectOfType<AudioSystem>().GetAudioPlayers(AudioSystem.ECategory.Music).Single(p => p.isPlaying);
            Assert.Equal("SuperIdleCats_main_theme", music.clip.name);
        }

        [Fact]
        public void AGameEndedAndStartedAgainComesBackFromItsSave()
        {
            StartIdle();
            Tap(Crop);
            // A second crop level is added and max plants refreshed, so the save must come back
            // with two crop levels.
            Farm(0).dynamicModel.cropLevels.Add(0);
            Game.farmSystem.RefreshMaxPlants(Farm(0));
            Engine.Run(40f);
            Tap(Crop);
            double money = Game.model.currentMoney, plants = Farm(0).plants;

            Application.Quit();
            StartIdle();

            Assert.Single(Game.farmSystem.modelManager.models);
            Assert.Equal(new[] { 0, 0 }, Farm(0).dynamicModel.cropLevels);
            Assert.Equal(0, Farm(0).dynamicModel.level);
            // Money after the reload may exceed what was saved by up to five seconds of earnings.
            Assert.InRange(Game.model.currentMoney, money, money + Game.model.moneyEarnings * 5);
            Assert.InRange(Farm(0).plants, plants, plants + 1);
        }

        [Fact]
        public void AGameDisabledDuringTheArcaneSequenceStaysDisabled()
        {
            StartIdle();
            // Starts the arcane loading sequence, then disables the game mid-way; 12 s later it
            // must still be disabled.
            Game.ShowArcaneLoading(5, 0);
            Engine.Run(1f);

            Game.Disable();
            Engine.Run(12f);

            Assert.False(Game.isEnabled);
        }

        [Fact]
        public void EachOfTwoRestartsInOneRunReachesTheGameWithTheDaysOneSale()
        {
            StartIdle();
            for (int restart = 0; restart < 2; restart++)
            {
                // Each restart must rebuild the game with exactly one sale rather than one more
                // per restart.
                Object.FindObjectOfType<zaltanix.kernel.Kernel>().Restart();
                Engine.Step();
                RunUntil(() => Game != null && Game.isEnabled, 30f);
                Assert.Single(Container.Resolve<GameDynamicModel>("localplayer").Sales);
            }
        }

        [Fact]
        public void ARelaunchOnAKeptDeviceLogsTheSamePlayerInOnTheServersKeptStateAndLoadsItsSave()
        {
            // The server keeps its state in this file, so the second launch's server sees the
            // first launch's player.
            string state = Path.Combine(Application.persistentDataPath, "server.json");
            string[] players = new string[2];
            for (int launch = 0; launch < 2; launch++)
            {
                // A fresh server on a free port for each launch; disposing it stops it before the
                // next launch.
                using (GameServer.Server server = GameServer.Server.Start(GameServer.Server.FreePort(), IdleData, state))
                {
                    Player.Scenes.ServerUrl = server.Url;
                    StartIdle();
                    players[launch] = Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").id_user;
                    // Only the first launch adds a crop; the check after the loop reads the farm
                    // loaded by the second launch.
                    if (launch == 0) Farm(0).dynamicModel.cropLevels.Add(0);
                    Application.Quit();
                    Engine.Step();
                }
            }

            Assert.Equal(players[0], players[1]);
            Assert.Equal(new[] { 0, 0 }, Farm(0).dynamicModel.cropLevels);
        }

        [Fact]
        public void EarningsAreThePlantsFruitUpToWhatTheVehiclesCarryTimesTheFruitValue()
        {
            StartIdle();
            FarmModel farm = Farm(0);
            // Starter farm: vehicles carry 30 and each fruit is worth 5.
            Assert.Equal(30, farm.vehicleCapacity);
            Assert.Equal(5f, farm.fruitValue);

            farm.plants = 20;
            // 20 plants, under the capacity, earn 20 × 5 / 60 per second.
            Assert.Equal(20 * 5 / 60.0, Game.farmSystem.GetBaseMoneyEarnings(), 6);
            farm.plants = 45;
            // 45 plants are capped at 30: 30 × 5 / 60 = 2.5 per second.
            Assert.Equal(30 * 5 / 60.0, Game.farmSystem.GetBaseMoneyEarnings(), 6);

            double money = Game.model.currentMoney;
            Engine.Step();
            // Plants above capacity turn on the vehicle warning; one frame earns exactly earnings
            // times frame time.
            Assert.Equal(FarmModel.eWarningMode.ENABLED, farm.vehicleWarningMode);
            Assert.Equal(Game.model.moneyEarnings * Engine.FrameTime, Game.model.currentMoney - money, 6);
        }

        [Fact]
        public void TheStarterSaveIsOneFarmWithACropAndAVehicleAndNoTimeAway()
        {
            SaveModel save = SaveModel.CreateStarterSave();

            Assert.Equal(1, save.silos);
            // A timestamp of -1 gives no time away to pay on the first start.
            Assert.Equal(-1, save.timestamp);
            SaveModel.FarmSaveModel farm = Assert.Single(save.farms);
            Assert.Equal(0, farm.level);
            Assert.Equal(new[] { 0 }, farm.cropLevels);
            Assert.Equal(new[] { 0 }, farm.vehicleLevels);
            Assert.Equal(SaveModel.STARTER_PLANTS, farm.plants);
        }

        /// <summary>
        /// Cases of remote, local and whether remote wins: a null side loses; more seeds win; then
        /// more farms; then levels compared from the last farm back, so 2 beats 1 even with 5
        /// against 9 before it; on a full tie remote wins when its timestamp is equal or later.
        /// </summary>
        public static TheoryData<SaveModel, SaveModel, bool> Saves => new TheoryData<SaveModel, SaveModel, bool>
        {
            { null, Save(0, 5, new[] { 1 }), false },
            { Save(0, 5, new[] { 1 }), null, true },
            { Save(2, 5, new[] { 0 }), Save(1, 9, new[] { 3, 3 }), true },
            { Save(1, 5, new[] { 3, 0 }), Save(1, 9, new[] { 3 }), true },
            { Save(1, 5, new[] { 9, 1 }), Save(1, 1, new[] { 5, 2 }), false },
            { Save(1, 5, new[] { 5, 2 }), Save(1, 9, new[] { 9, 1 }), true },
            { Save(1, 5, new[] { 2 }), Save(1, 9, new[] { 2 }), false },
            { Save(1, 9, new[] { 2 }), Save(1, 9, new[] { 2 }), true },
        };

        [Theory]
        [MemberData(nameof(Saves))]
        public void TheRemoteSaveWinsBySeedsThenFarmsThenLevelsFromTheLastFarmThenTime(SaveModel remote, SaveModel local, bool remoteWins)
        {
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            // IsRemoteSaveBetter is non-public, so it is looked up by reflection and invoked on a
            // new component.
            MethodInfo choice = typeof(GameController).GetMethod("IsRemoteSaveBetter", BindingFlags.Instance | BindingFlags.NonPublic);

            Assert.Equal(remoteWins, (bool)choice.Invoke(controller, new object[] { remote, local }));
        }

        /// <summary>
        /// Builds a save with the given seeds and timestamp and one farm per given level.
        /// </summary>
        private static SaveModel Save(double seeds, int timestamp, int[] levels) => new SaveModel
        {
            infinitySeeds = seeds,
            timestamp = timestamp,
            farms = levels.Select(level => new SaveModel.FarmSaveModel { level = level }).ToArray(),
        };
    }
}
