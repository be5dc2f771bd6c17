/*
 * Wraps a player's dynamic model, which Init stores and any later Init call replaces.
 */
namespace zaltanix.corebase
{
    /// <summary>A player of the user.</summary>
    public class Player
    {
        private PlayerDynamicModel _dynamicModel;

        public void Init(PlayerDynamicModel dynamicModel)
        {
            _dynamicModel = dynamicModel;
        }
    }
}
