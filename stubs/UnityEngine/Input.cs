// Stand-in for Unity's Input: the program presses a key for one frame (Engine.PressKey), as a player would.
namespace UnityEngine
{
    public static class Input
    {
        internal static string keyDown;

        public static bool GetKeyDown(string name) => keyDown == name;

        /// <summary>Where the program's finger is (UnityEngine.StandIn.Pointer).</summary>
        public static Vector3 mousePosition => StandIn.Pointer.Position;
    }
}
