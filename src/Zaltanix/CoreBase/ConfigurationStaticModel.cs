namespace zaltanix.corebase
{
    /// <summary>The game's settings, the single entry of its section.</summary>
    public class ConfigurationStaticModel
    {
        public string id;

        /// <summary>The seconds of waiting that one gem skips.</summary>
        public int seconds_per_gem;

        /// <summary>The seconds after a video prize before the next one can be claimed.</summary>
        public int video_wait_time;

        /// <summary>The gems of a video prize: the base amount, and what each prize claimed before adds.</summary>
        public int video_base_amount;

        public int video_step_amount;
    }
}
