// Stand-in for Unity's immediate-mode GUI (GUILayout, GUILayoutOption): once a frame the engine's
// GUI pass calls OnGUI on every active behaviour, and what it draws is recorded, one line an item.
//
// Program side, UnityEngine.StandIn.IMGUI:
//   IMGUI.Drawn             the lines the last pass drew, e.g. "Button: Echo", "Label: echo success",
//                           "BeginHorizontal", indented two spaces an open group.
//   IMGUI.HasButton(label)  whether the last pass drew a button with that label.
//   IMGUI.Press(label)      a press: in the next pass the first GUILayout.Button(label) returns true
//                           (once); a press that no button took is dropped with a warning.
// So a program presses "Echo" with IMGUI.Press("Echo") and then runs a frame (Engine.Step).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static void Label(string text, params GUILayoutOption[] options) => StandIn.IMGUI.Draw("Label: " + text);

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            StandIn.IMGUI.Draw("Button: " + text);
            return StandIn.IMGUI.TakePress(text);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => StandIn.IMGUI.Open("BeginHorizontal");

        public static void BeginVertical(params GUILayoutOption[] options) => StandIn.IMGUI.Open("BeginVertical");

        public static void EndVertical() => StandIn.IMGUI.Close("EndVertical");

        /// <summary>A text field; nothing types into it, so it keeps its text.</summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            StandIn.IMGUI.Draw("TextField: " + text);
            return text;
        }

        public static void EndHorizontal() => StandIn.IMGUI.Close("EndHorizontal");

        /// <summary>Nothing scrolls: the position given is the position returned.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            StandIn.IMGUI.Open("BeginScrollView");
            return scrollPosition;
        }

        public static void EndScrollView() => StandIn.IMGUI.Close("EndScrollView");
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The GUI pass and what it drew (not a Unity class); see the top of this file.</summary>
    public static class IMGUI
    {
        static List<string> _drawn = new List<string>();
        static List<string> _drawing;
        static int _depth;
        static string _press;

#pragma warning disable CA2255 // the GUI pass joins the engine's frame as soon as the stand-ins load
        [ModuleInitializer]
        internal static void Hook()
        {
            Engine.FrameTick += Pass;
            Engine.Resetting += () =>
            {
                _drawn = new List<string>();
                _press = null;
            };
        }
#pragma warning restore CA2255

        public static IReadOnlyList<string> Drawn => _drawn;

        public static bool HasButton(string label) => _drawn.Any(line => line.TrimStart() == "Button: " + label);

        public static void Press(string label) => _press = label;

        internal static void Draw(string line) => _drawing?.Add(new string(' ', 2 * _depth) + line);

        internal static void Open(string line)
        {
            Draw(line);
            _depth++;
        }

        internal static void Close(string line)
        {
            _depth = System.Math.Max(0, _depth - 1);
            Draw(line);
        }

        internal static bool TakePress(string label)
        {
            if (_drawing == null || _press != label) return false;
            _press = null;
            return true;
        }

        /// <summary>Calls OnGUI on the active, started behaviours, as Unity's GUI pass does once a frame.</summary>
        static void Pass()
        {
            _drawing = new List<string>();
            _depth = 0;
            try
            {
                foreach (MonoBehaviour b in Engine.Ordered())
                    if (b.started && !b.isDestroyed && Engine.Has(b, "OnGUI") && b.isActiveAndEnabled) Engine.Send(b, "OnGUI");
            }
            finally
            {
                _drawn = _drawing;
                _drawing = null;
            }
            if (_press != null)
            {
                Debug.LogWarning("IMGUI: no button '" + _press + "' was drawn");
                _press = null;
            }
        }
    }
}
