using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>Makes the season rewards; the installer names the type it makes.</summary>
    public class SeasonRewardFactory : PlaceholderFactory<ISeasonReward>
    {
    }
}
