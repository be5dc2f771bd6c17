namespace zaltanix.buildings
{
    /// <summary>
    /// A building the player owns. level is the level built or being built; the flags are 1 or 0
    /// and the times are unix seconds.
    /// </summary>
    public class BuildingDynamicModel
    {
        public string id;
        public string templateId;
        public int level;
        public int bIsBuilding;
        public int buildStartTime;
        public int bIsBoosted;
        public int boostStartTime;
        public int storedResources;
        public int lastProductionTime;
    }
}
