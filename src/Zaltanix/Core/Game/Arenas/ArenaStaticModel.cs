/*
 * Holds an arena's identifier as its single public string field.
 */
namespace Zaltanix.Core.Game.Arenas
{
    /// <summary>An arena.</summary>
    public class ArenaStaticModel
    {
        public string id;
    }
}
