using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>Makes the seasons; the installer names the season type it makes.</summary>
    public class SeasonFactory : PlaceholderFactory<ISeason>
    {
    }
}
