// Stand-in for the bundle server (not a real one) that the game downloads asset bundles from: the
// game server stand-in answers /standin/bundles/NAME with the file NAME of its Bundles folder, for
// the hosts the player maps to it (UnityEngine.StandIn.Hosts).
using System.IO;

namespace GameServer
{
    static class BundleFiles
    {
        public const string Path = "standin/bundles/";

        static string Folder => System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(BundleFiles).Assembly.Location), "Bundles");

        /// <summary>The bundle's text; FileNotFoundException (answered 404) for a name the folder lacks.</summary>
        public static string Read(string name)
        {
            string file = System.IO.Path.Combine(Folder, System.IO.Path.GetFileName(name));
            if (name.Length == 0 || !File.Exists(file)) throw new FileNotFoundException("No bundle " + name);
            return File.ReadAllText(file);
        }
    }
}
