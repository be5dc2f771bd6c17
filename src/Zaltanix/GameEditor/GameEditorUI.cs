using UnityEngine;

namespace zaltanix.gameeditor
{
    /// <summary>The game editor's own controls: collapsible sections and labelled text fields.</summary>
    public static class GameEditorUI
    {
        /// <summary>A section's title button, which opens or closes it; the section runs to EndCollapse.</summary>
        public static bool StartCollapse(string title, bool open)
        {
            if (GUILayout.Button(title))
            {
                open = !open;
            }
            GUILayout.BeginVertical();
            return open;
        }

        public static void EndCollapse()
        {
            GUILayout.EndVertical();
        }

        public static string TextField(string label, string text)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
            GUILayout.EndHorizontal();
            return text;
        }
    }
}
