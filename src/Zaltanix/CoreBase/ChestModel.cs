/*
 * A chest the player holds. Init keeps the dynamic model it receives.
 */
namespace zaltanix.corebase
{
    /// <summary>A chest the player holds.</summary>
    public class ChestModel
    {
        private ChestDynamicModel _dynamicModel;

        public void Init(ChestDynamicModel dynamicModel, ChestStaticModel staticModel)
        {
            _dynamicModel = dynamicModel;
        }
    }
}
