namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>A quest of the player.</summary>
    public class QuestDynamicModel
    {
        public string id;
    }
}
