namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>A quest template.</summary>
    public class QuestStaticModel
    {
        public string id;
    }
}
