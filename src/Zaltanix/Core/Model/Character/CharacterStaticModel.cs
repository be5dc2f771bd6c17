/*
 * Holds a character template, which CharacterFactory pairs with a player's character model.
 */
namespace zaltanix.core.model.character
{
    /// <summary>A character template.</summary>
    public class CharacterStaticModel
    {
        public string id;
    }
}
