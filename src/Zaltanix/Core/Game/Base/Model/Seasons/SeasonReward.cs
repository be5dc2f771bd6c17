namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season reward; a game's own type reads its own data fields in AssociateWith.</summary>
    public class SeasonReward : ISeasonReward
    {
        private SeasonRewardStaticModel _data;

        public string Id => _data?.id;

        public SeasonRewardStaticModel Data => _data;

        public virtual void AssociateWith(SeasonRewardStaticModel data)
        {
            _data = data;
        }
    }
}
