namespace zaltanix.corebase
{
    /// <summary>The game's settings, the single entry of its section.</summary>
    public class ConfigurationStaticModel
    {
        public string id;

        /// <summary>The seconds of waiting that one gem skips.</summary>
        public int seconds_per_gem;
    }
}
