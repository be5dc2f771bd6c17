namespace Zaltanix.Core.Game.Base.Model.Progress
{
    /// <summary>The player's progress in a chapter (its template, a leveling entry).</summary>
    public class ProgressDynamicModel
    {
        public string id;
        public string templateId;
        public int currentLevel;
    }
}
