/*
 * Binds the generic ranking controller to RankingModel, adding no members.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.model;
using zaltanix.ranking;

namespace Zaltanix.Game
{
    public class RankingController : zaltanix.ranking.RankingController<RankingModel>
    {
    }
}
