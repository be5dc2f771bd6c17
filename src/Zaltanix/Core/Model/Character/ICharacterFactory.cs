namespace zaltanix.core.model.character
{
    /// <summary>Creates a character of type C from its static and dynamic models.</summary>
    public interface ICharacterFactory<C, S, D>
    {
        C Create(S staticModel, D dynamicModel);
    }
}
