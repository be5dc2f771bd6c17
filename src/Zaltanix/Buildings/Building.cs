namespace zaltanix.buildings
{
    /// <summary>A building of the player, read from its dynamic model; it follows its updates.</summary>
    public class Building
    {
        private BuildingDynamicModel _dynamicModel;

        public string Id => _dynamicModel.id;

        public string TemplateId => _dynamicModel.templateId;

        public int Level => _dynamicModel.level;

        public bool IsBuilding => _dynamicModel.bIsBuilding == 1;

        public bool IsBoosted => _dynamicModel.bIsBoosted == 1;

        public void Init(BuildingStaticModel staticModel, BuildingDynamicModel dynamicModel)
        {
            _dynamicModel = dynamicModel;
        }
    }
}
