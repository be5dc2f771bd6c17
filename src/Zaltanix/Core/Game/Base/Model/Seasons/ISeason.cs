using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season, over its static data; resolving it links it to its rewards.</summary>
    public interface ISeason : IResolvable
    {
        string Id { get; }

        SeasonStaticModel Data { get; }

        IReadOnlyList<ISeasonReward> Rewards { get; }

        /// <summary>Whether the season runs at the unix time.</summary>
        bool IsRunningAt(int time);

        void AssociateWith(SeasonStaticModel data);
    }
}
