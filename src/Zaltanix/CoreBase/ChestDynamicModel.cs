namespace zaltanix.corebase
{
    /// <summary>A chest the player holds.</summary>
    public class ChestDynamicModel
    {
        public string id;
        public string templateId;
    }
}
