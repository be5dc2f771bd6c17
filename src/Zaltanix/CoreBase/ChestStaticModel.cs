namespace zaltanix.corebase
{
    /// <summary>A chest template.</summary>
    public class ChestStaticModel
    {
        public string id;
    }
}
