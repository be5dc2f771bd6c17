using System;

namespace zaltanix.gameeditor
{
    /// <summary>The size of the game editor's tab area.</summary>
    [Serializable]
    public class GameEditorSettings
    {
        public float menuWidth = 600f;
        public float menuHeight = 800f;
    }
}
