using System.IO;
using System.Linq;
using HedgehogTeam.EasyTouch;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;
using zaltanix.idlecats;
using zaltanix.tutorial;

namespace Game.Tests
{
    /// <summary>
    /// A test of the idle game as the player starts it (`Idle`), against a server stand-in of its
    /// own, started once in this process with the idle game's data.
    /// </summary>
    public abstract class IdleGameTest : PlayerTest
    {
        /// <summary>The idle game's data, which its server stand-in serves.</summary>
        protected static readonly string IdleData = Path.Combine(Application.dataPath, "Resources", "Data", "IdleGame.json");

        private static readonly GameServer.Server IdleServer = GameServer.Server.Start(GameServer.Server.FreePort(), IdleData);

        protected IdleGameTest()
        {
            Scenes.ServerUrl = IdleServer.Url;
        }

        protected static GameController Game => Object.FindObjectOfType<GameController>();

        protected static zaltanix.idlecats.MainMenu Menu => Object.FindObjectOfType<zaltanix.idlecats.MainMenu>();

        protected static FarmModel Farm(int typeIndex) => Game.farmSystem.GetModel(typeIndex);

        /// <summary>The game scene's container.</summary>
        protected static DiContainer Container => Object.FindObjectsOfType<SceneContext>().First(c => c.gameObject.scene.name == Scenes.IdleGameScene).Container;

        /// <summary>
        /// Starts the game and runs it until the main menu shows, then closes the day's sale that
        /// opens over it. Unless asked for, the tutorials are out of the way: one that runs (a new
        /// player's main tutorial) is taken to its end, the others count as completed.
        /// </summary>
        protected static void StartIdle(bool tutorials = false)
        {
            Scenes.Start("Idle");
            RunUntil(() => Game != null && Game.isEnabled && Menu != null && Menu.isVisible, 30f);
            Engine.Run(0.25f);
            SalePopup sale = Object.FindObjectOfType<SalePopup>();
            if (sale != null && sale.isVisible)
            {
                sale.OnCloseButtonClick();
                RunUntil(() => !sale.isVisible);
            }
            if (tutorials) return;
            foreach (IdleCatsTutorialController tutorial in Game.GetComponentsInChildren<IdleCatsTutorialController>())
            {
                if (tutorial.isRunning) tutorial.GetComponent<PlayMakerFSM>().SetState("End");
                else tutorial.SetProgress(TutorialController.COMPLETED_PROGRESS_LEVEL);
            }
            Engine.Step();
        }

        /// <summary>A tap on a world object at that path, and the frame after it.</summary>
        protected static void Tap(string path)
        {
            EasyTouch.RaiseSimpleTap(GameObject.Find(path));
            Engine.Step();
        }

        protected static void Hold(string path, float seconds)
        {
            EasyTouch.RaiseHold(GameObject.Find(path), seconds);
        }
    }
}
