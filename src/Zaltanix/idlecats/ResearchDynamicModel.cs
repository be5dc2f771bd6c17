namespace zaltanix.idlecats
{
    /// <summary>A research's level: a farm's researches are saved, the premium ones are the player's data on the server.</summary>
    public class ResearchDynamicModel
    {
        public string templateId;
        public int level;
    }
}
