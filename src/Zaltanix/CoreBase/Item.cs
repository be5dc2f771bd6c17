namespace zaltanix.corebase
{
    /// <summary>An item of the player, read from its dynamic model; it follows its updates.</summary>
    public class Item
    {
        private ItemDynamicModel _dynamicModel;

        public string Id => _dynamicModel.id;

        public int Quantity => _dynamicModel.quantity;

        public int Level => _dynamicModel.level;

        public void Init(ItemStaticModel staticModel, ItemDynamicModel dynamicModel)
        {
            _dynamicModel = dynamicModel;
        }
    }
}
