using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Uses one of the player's boosters (an item whose template is the booster's id); the server sends the item's new quantity or its removal.</summary>
    public class CallConsumeBoost : CallBase
    {
        public string boostId;
    }
}
