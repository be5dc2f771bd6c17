namespace zaltanix.core.model.character
{
    /// <summary>
    /// The character factory of the framework's own types
    /// (Bind&lt;ICharacterFactory&lt;Character, CharacterStaticModel, CharacterDynamicModel&gt;&gt;().To&lt;CharacterFactory&gt;()).
    /// </summary>
    public class CharacterFactory : ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel>
    {
        public Character Create(CharacterStaticModel staticModel, CharacterDynamicModel dynamicModel)
        {
            Character character = new Character();
            character.Init(staticModel, dynamicModel);
            return character;
        }
    }
}
