using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Buys the next level of a premium research with the premium resource; the server sends the research's new level in the player's data.</summary>
    public class CallLevelUpPremium : CallBase
    {
        public string templateId;
        /// <summary>The client's server time when it bought.</summary>
        public int time;
    }
}
