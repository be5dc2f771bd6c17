using System.Collections.Generic;
using zaltanix.coreserver.calls.gachas;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>The gacha prizes a claimed quest gave, when its reward is a gacha.</summary>
    public class QuestGachaReward
    {
        public List<GachaPrizesModel> gacha = new List<GachaPrizesModel>();
    }
}
