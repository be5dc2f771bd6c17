/*
 * Pooled controller pairing Quest models with QuestView views, adding no behaviour.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Tests.Quests
{
    public class QuestController : PooledController<Quest, QuestView>
    {
        
    }
}
