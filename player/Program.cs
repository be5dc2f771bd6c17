using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using UnityTest;

namespace Player
{
    /// <summary>
    /// The start: does Unity's part and no more. `Player SCENE [input-file]` runs a game from its
    /// first scene and then the typed input, or runs the [DynamicTest] components of a test scene.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Player SCENE [input-file]\nscenes: " + string.Join(", ", Scenes.Names));
                return 2;
            }
            string scene = args[0];
            Scenes.ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (Scenes.IsTestScene(scene)) return RunTests(scene);

            Scenes.Start(scene);
            Engine.Step();
            TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            Commands.Run(input, Console.Out);
            return 0;
        }

        static int RunTests(string scene)
        {
            int passed = 0, failed = 0;
            foreach (Type test in Scenes.Tests(scene))
            {
                TestResult result = Scenes.RunTest(test);
                Console.WriteLine(result);
                if (result.passed) passed++;
                else failed++;
            }
            Console.WriteLine(passed + " passed, " + failed + " failed");
            return failed > 0 ? 1 : 0;
        }
    }
}
