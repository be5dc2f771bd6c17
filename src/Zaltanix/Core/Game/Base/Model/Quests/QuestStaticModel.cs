namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest template: its rewards (resource and amount by index) and its goals (check, context,
    /// parameter and value by index); a quest resolved at the server completes by the server's word
    /// only. The local_ fields are the idle game's goals and rewards that it tracks on the device.
    /// </summary>
    public class QuestStaticModel
    {
        public string id;
        public string icon;
        public int group_id;
        public int group_tier;
        public string[] reward_resource = new string[0];
        public int[] reward_amount = new int[0];
        public string[] goal_check = new string[0];
        public string[] goal_context = new string[0];
        public string[] goal_parameter = new string[0];
        public int[] goal_value = new int[0];
        public bool resolved_at_server;
        public double[] local_goal_values = new double[0];
        public string local_reward_resource;
        public double local_reward_amount;
    }
}
