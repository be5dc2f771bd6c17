namespace zaltanix.corebase
{
    /// <summary>An item template.</summary>
    public class ItemStaticModel
    {
        public string id;
    }
}
