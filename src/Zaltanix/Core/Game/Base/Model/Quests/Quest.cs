using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest of the player over its template (Template) and its entry in the player's data (Data);
    /// its id is the entry's id. Its goals and rewards are read by index.
    /// </summary>
    public class Quest : IModel
    {
        public Quest(QuestStaticModel template, QuestDynamicModel data)
        {
            Template = template;
            Data = data;
        }

        public QuestStaticModel Template { get; }

        public QuestDynamicModel Data { get; }

        public string Id => Data.id;

        /// <summary>The id of the quest's definition, the template.</summary>
        public string DefinitionKey => Template.id;

        public bool IsCompleted
        {
            get => Data.is_completed;
            set => Data.is_completed = value;
        }

        public bool IsClaimed => Data.is_claimed;

        public int RewardsCount => Template.reward_resource.Length;

        public string GetResourceRewardId(int index) => Template.reward_resource[index];

        public int GetResourceRewardAmount(int index) => Template.reward_amount[index];

        public int ChecksCount => Template.goal_check.Length;

        public string GetCheckType(int index) => Template.goal_check[index];

        public string GetContext(int index) => Template.goal_context[index];

        public string GetParameter(int index) => Template.goal_parameter[index];

        /// <summary>The count the goal started from when the player got the quest (0 when the data has none).</summary>
        public int GetInitialValue(int index) =>
            Data.goal_start_amount != null && index < Data.goal_start_amount.Length ? Data.goal_start_amount[index] : 0;

        public int GetTargetValue(int index) => Template.goal_value[index];

        public class Factory : PlaceholderFactory<QuestStaticModel, QuestDynamicModel, Quest>
        {
        }
    }
}
