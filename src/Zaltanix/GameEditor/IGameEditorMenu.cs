namespace zaltanix.gameeditor
{
    /// <summary>A tab of the game editor: enabled when chosen, drawn each GUI pass while it is.</summary>
    public interface IGameEditorMenu
    {
        string name { get; }

        bool showInMenuBar { get; }

        void Enable();

        void Disable();

        void DrawEditor();

        void DrawGizmos();
    }
}
