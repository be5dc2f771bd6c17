namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season reward, over its static data.</summary>
    public interface ISeasonReward
    {
        string Id { get; }

        SeasonRewardStaticModel Data { get; }

        void AssociateWith(SeasonRewardStaticModel data);
    }
}
