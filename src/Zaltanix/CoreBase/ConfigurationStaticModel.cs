namespace zaltanix.corebase
{
    /// <summary>The game's settings, the single entry of its section.</summary>
    public class ConfigurationStaticModel
    {
        public string id;
    }
}
