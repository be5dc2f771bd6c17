namespace zaltanix.core.model.character
{
    /// <summary>A character the player owns.</summary>
    public class CharacterDynamicModel
    {
        public string id;
        public string templateId;

        /// <summary>How many times the character evolved.</summary>
        public int evolution;
    }
}
