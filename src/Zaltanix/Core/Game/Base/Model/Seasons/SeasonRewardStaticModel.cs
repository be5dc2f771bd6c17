/*
 * Static data of a season reward, carrying only its id.
 */
namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season reward.</summary>
    public class SeasonRewardStaticModel
    {
        public string id;
    }
}
