/*
 * Pooled controller pairing QuestGroup models with QuestsGroupView views, adding nothing.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Tests.Quests
{
    public class QuestsGroupController : PooledController<QuestGroup, QuestsGroupView>
    {
        
    }
}
