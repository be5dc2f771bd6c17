/*
 * Holds a player's character, keeping the dynamic model passed to Init.
 */
namespace zaltanix.core.model.character
{
    /// <summary>A character of the player.</summary>
    public class Character
    {
        private CharacterDynamicModel _dynamicModel;

        public void Init(CharacterStaticModel staticModel, CharacterDynamicModel dynamicModel)
        {
            _dynamicModel = dynamicModel;
        }
    }
}
