/*
 * Extends the game static model with season and season-reward tables that Json.NET fills through
 * private fields, and exposes their ids and lookups by id. A lookup returns null for an unknown id
 * instead of throwing, and callers skip such ids.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Game;
using Newtonsoft.Json;

namespace Zaltanix.Tests.Seasons
{
    public class CustomGameStaticModel : GameStaticModel
    {
        [JsonProperty]
        private Dictionary<string, CustomSeasonStaticModel> _seasons = new Dictionary<string, CustomSeasonStaticModel>();

        [JsonProperty]
        private Dictionary<string, SeasonRewardStaticModel> _seasonRewards = new Dictionary<string, SeasonRewardStaticModel>();

        public IEnumerable<string> Seasons => _seasons.Keys;

        public CustomSeasonStaticModel GetSeason(string id)
        {
            // TryGetValue leaves instance null when id is missing, so the method returns null; a
            // null id throws ArgumentNullException.
            _seasons.TryGetValue(id, out CustomSeasonStaticModel instance);
            return instance;
        }

        public IEnumerable<string> SeasonRewards => _seasonRewards.Keys;

        public SeasonRewardStaticModel GetSeasonReward(string id)
        {
            _seasonRewards.TryGetValue(id, out SeasonRewardStaticModel instance);
            return instance;
        }
    }
}
