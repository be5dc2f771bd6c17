namespace zaltanix.coreserver.calls
{
    /// <summary>Evolves one of the player's characters to its next stage.</summary>
    public class CallCharacterEvolve : CallBase
    {
        public string CharacterId;
        public int Time;
    }
}
