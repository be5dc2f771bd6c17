namespace zaltanix.corebase
{
    /// <summary>A player of the user.</summary>
    public class PlayerDynamicModel
    {
        public string id;
    }
}
