namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>A quest group of the player: its template and the ids of the player's quests in it now.</summary>
    public class QuestGroupDynamicModel
    {
        public string id;
        public string template_id;
        public int start_date;
        public string[] quests = new string[0];
    }
}
