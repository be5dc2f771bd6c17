namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>A quest group template.</summary>
    public class QuestGroupStaticModel
    {
        public string id;
    }
}
