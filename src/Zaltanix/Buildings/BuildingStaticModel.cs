namespace zaltanix.buildings
{
    /// <summary>
    /// A building template. The arrays are indexed by level (0 is the level a new building is
    /// created at): building a level takes build_time[level] seconds and costs
    /// cost_amount[level] of cost_resource[level]; at a level the building makes
    /// production_amount[level] of resource_produced[level] each production_time seconds
    /// (boost_factor times as much while boosted, for boost_time seconds), and stores up to
    /// max_stored[level] until collected.
    /// </summary>
    public class BuildingStaticModel
    {
        public string id;
        public int[] build_time;
        public string[] cost_resource;
        public int[] cost_amount;
        public string[] resource_produced;
        public int[] production_amount;
        public int production_time;
        public int[] max_stored;
        public int boost_factor;
        public int boost_time;
    }
}
