using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Keeps the game's save (its JSON text) on the server; the server answers with the user's new data_saved_time.</summary>
    public class CallSaveData : CallBase
    {
        public string data;
    }
}
