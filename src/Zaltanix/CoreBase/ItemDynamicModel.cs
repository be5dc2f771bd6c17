namespace zaltanix.corebase
{
    /// <summary>An item the player owns: a stack of quantity items of a template.</summary>
    public class ItemDynamicModel
    {
        public string id;
        public string templateId;
        public int level;
        public int quantity;
    }
}
