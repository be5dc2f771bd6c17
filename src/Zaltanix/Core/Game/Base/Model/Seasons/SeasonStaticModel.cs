namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season.</summary>
    public class SeasonStaticModel
    {
        public string id;
    }
}
