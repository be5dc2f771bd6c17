namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>A quest group of the player.</summary>
    public class QuestGroupDynamicModel
    {
        public string id;
    }
}
