namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest group template: its quests in order, how many of them the player has at once, when
    /// the group runs (unix times) and whether a new player starts with it. A group of challenges
    /// sorts its quests into groups_count sub-groups by the quests' group_id.
    /// </summary>
    public class QuestGroupStaticModel
    {
        public string id;
        public int start_date;
        public int end_date;
        public bool active_on_register;
        public int active_quests;
        public string manager;
        public string[] quests = new string[0];
        public int groups_count;
    }
}
