using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Gives the save the server keeps for the player (its JSON text in data); fails with ErrorDownloadingGameData when there is none.</summary>
    public class CallLoadData : CallBase
    {
        public string data;
    }
}
