namespace Zaltanix.Core.Game.Base.Model.Progress
{
    /// <summary>The player's progress in a chapter, as the progress warehouse holds it.</summary>
    public class Progress
    {
    }
}
