namespace zaltanix.corebase
{
    /// <summary>A chapter whose level the player's progress records.</summary>
    public class LevelingStaticModel
    {
        public string id;
    }
}
