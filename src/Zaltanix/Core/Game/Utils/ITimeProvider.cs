namespace Zaltanix.Core.Game.Utils
{
    /// <summary>A clock in seconds, with fractions of a second.</summary>
    public interface ITimeProvider
    {
        double GetTime();
    }
}
