using Zaltanix.Kernel;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>
    /// Claims the reward of a completed quest of one of the player's quest groups (the player's group
    /// and quest ids). The server marks the quest claimed, gives its resources, and answers with the
    /// prizes of a gacha reward, which are announced on the global bus before success runs.
    /// </summary>
    public class CallQuestsClaim : CallBase
    {
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public string questGroup;
        public string quest;
        public QuestGachaReward questGachaReward;

        protected override void OnSuccess()
        {
            if (questGachaReward?.gacha != null && questGachaReward.gacha.Count > 0)
            {
                _messageBus.Notify(new EventGachaCallSuccessful { prizes = questGachaReward.gacha.ToArray() });
            }
        }
    }
}
