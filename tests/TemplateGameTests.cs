/*
 * Plays the template game through the GameTemplate scene, driven by typed commands. Each command
 * goes to Commands.Execute, and the results are read from scene text, the device request log or
 * IMGUI.Drawn. StartGame waits until the editor scene has loaded and the splash has gone. One test
 * moves the server to a free port to force a failed login.
 */
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using zaltanix.game.ui;
using zaltanix.idlecats;
using zaltanix.input;

namespace Game.Tests
{
    /// <summary>The template game as the player starts it (`GameTemplate`), driven by typed input.</summary>
    public class TemplateGameTests : PlayerTest
    {
        /// <summary>
        /// Collects the output of every typed command; the tests read state from the scene instead.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();

        private void Type(params string[] lines)
        {
            foreach (string line in lines) Commands.Execute(line, _output);
        }

        /// <summary>
        /// Looks up a text by hierarchy path; if the object is missing, GameObject.Find returns
        /// null and the call throws.
        /// </summary>
        private static string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;

        private void StartGame()
        {
            Scenes.Start("GameTemplate");
            // Returns once TemplateEditor has loaded and TemplateSplash has unloaded, so the game
            // UI is ready.
            RunUntil(() => SceneManager.GetSceneByName("TemplateEditor").isLoaded && !SceneManager.GetSceneByName("TemplateSplash").isLoaded);
        }

        [Fact]
        public void SplashShowsTheVersionThenLogsInAndOpensTheGame()
        {
            Scenes.Start("GameTemplate");
            // Read right after the start, while the splash is still on screen.
            Assert.Equal("v" + Application.version, Text("Splash/versionLabel"));

            RunUntil(() => SceneManager.GetSceneByName("TemplateGame").isLoaded);
            Assert.StartsWith("guest", ProjectContextUser());
        }

        /// <summary>
        /// Nick of the local player in the project-wide container; a guest login gives it a "guest"
        /// prefix.
        /// </summary>
        private static string ProjectContextUser() =>
            Zenject.ProjectContext.Instance.Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").nick;

        [Fact]
        public void WithoutTheServerTheSplashShowsTheLoginFailPopupWhoseAcceptTriesAgain()
        {
            // The game first points at a port with no server, so login fails and the popup shows.
            // The server is then started on that same port before accept is tapped, so the retry
            // succeeds.
            int port = GameServer.Server.FreePort();
            Scenes.ServerUrl = "http://127.0.0.1:" + port + "/";
            Scenes.Start("GameTemplate");
            RunUntil(() => Object.FindObjectOfType<LoginFailPopup>() != null && Object.FindObjectOfType<LoginFailPopup>().isVisible);

            using (GameServer.Server.Start(port, TemplateData))
            {
                Type("tap Splash/LoginFailPopup/acceptButton");
                RunUntil(() => SceneManager.GetSceneByName("TemplateGame").isLoaded, 30f);
            }
        }

        [Fact]
        public void CityBuildingMenuBuildsBoostsAndCollectsAndShowsARefusal()
        {
            StartGame();
            // Picks dropdown option 3, creates a building and taps cell 0.
            Type("call CityBuildingMenu.Initialize", "call TMP_Dropdown.set_value 3", "call CityBuildingMenu.OnCreateButtonClick", "tap Cell 0");
            Assert.Equal("SUCCESS", Text("TemplateUI/CityBuildingMenu/resultLabel"));
            // "wait 31" advances 31 seconds of game time after the boost, so collecting must
            // report more than zero gold.
            Type("call CityBuildingMenu.OnFinishBuildInstantlyButtonClick", "call CityBuildingMenu.OnBoostProductionButtonClick", "wait 31",
                "call CityBuildingMenu.OnCollectResourcesButtonClick");
            Assert.StartsWith("SUCCESS, resources collected: ", Text("TemplateUI/CityBuildingMenu/resultLabel"));
            Assert.NotEqual("SUCCESS, resources collected: 0, resource id: gold", Text("TemplateUI/CityBuildingMenu/resultLabel"));

            // Building twice in a row makes the second attempt fail with BuildingsIsBuilding.
            Type("call CityBuildingMenu.OnBuildButtonClick", "call CityBuildingMenu.OnBuildButtonClick");
            Assert.Equal("ERROR: " + zaltanix.ErrorCodes.BuildingsIsBuilding, Text("TemplateUI/CityBuildingMenu/resultLabel"));
        }

        [Fact]
        public void InventoriesLevelsAndTheVideoButtonShow()
        {
            StartGame();
            // The menus show item_1 in the first PLAYERBASE slot, an empty first equipment slot
            // and a level cell up to 999. The video button sends a rewarded video request to the
            // device.
            Type("call InventoryMenu.Initialize", "call LevelMenu.Initialize", "call MainMenu.Initialize", "call MainMenu.OnVideoAdsButtonClick");
            Assert.Equal("item_1 x1", Text("TemplateUI/PlayerBase/slotLabels0"));
            Assert.Equal("-", Text("TemplateUI/Equipment/slotLabels0"));
            Assert.Equal("Level 999", Text("TemplateUI/LevelMenu/scroller/Cell 999/label"));
            Assert.Contains("IronSource showRewardedVideo MAIN_MENU", Device.Requests);
        }

        [Fact]
        public void EditorTabsEchoBuyAndRegisterAgain()
        {
            StartGame();
            // The editor tabs draw into IMGUI.Drawn, which is checked for the labels after each
            // short wait.
            Type("tap CoreServer", "tap Echo", "wait 0.2");
            Assert.Contains("    Label: echo success", IMGUI.Drawn);

            // Paying is off, so the in-app purchase ends cancelled in the device log, while the
            // in-game purchase succeeds.
            Type("tap InApp", "tap InApps", "wait 0.1", "tap TEST_INAPP(test_inapp)", "wait 0.2");
            Assert.Contains(Device.Requests, r => r.EndsWith("test_inapp: cancelled"));
            Type("tap InGames", "wait 0.1", "tap TEST_INGAME(test_ingame)", "wait 0.2");
            Assert.Contains("    Label: InGame success", IMGUI.Drawn);

            string before = ProjectContextUser();
            // Registering again replaces the local player, so the nick changes.
            Type("tap Player", "wait 0.1", "tap Register", "wait 3");
            Assert.NotEqual(before, ProjectContextUser());
        }

        [Fact]
        public void BackKeyClosesTheTopPopupAndAFilterLetsOnlyItsObjectThrough()
        {
            StartGame();
            SettingsMenu popup = Object.FindObjectOfType<SettingsMenu>();
            // Escape closes the settings popup, which is on top after the game starts.
            Type("key escape", "wait 0.5");
            Assert.False(popup.isVisible);

            Type("call CityBuildingMenu.Initialize", "call CityBuildingMenu.OnCreateButtonClick");
            // The last FilteredInputModule found is used. While clickableObject is LevelMenu,
            // tapping Cell 0 selects nothing; once it is Cell 0, the tap gets through and selects
            // the tower.
            FilteredInputModule input = Object.FindObjectsOfType<FilteredInputModule>().Last();
            input.clickableObject = "LevelMenu";
            Type("tap Cell 0");
            Assert.Equal("NO BUILDING SELECTED", Text("TemplateUI/CityBuildingMenu/statsLabel"));
            input.clickableObject = "Cell 0";
            Type("tap Cell 0");
            Assert.StartsWith("TOWER_1", Text("TemplateUI/CityBuildingMenu/statsLabel"));
        }
    }
}
