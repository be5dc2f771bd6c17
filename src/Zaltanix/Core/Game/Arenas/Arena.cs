namespace Zaltanix.Core.Game.Arenas
{
    /// <summary>An arena, built from its static model alone.</summary>
    public class Arena
    {
        private readonly ArenaStaticModel _staticModel;

        public Arena(ArenaStaticModel staticModel)
        {
            _staticModel = staticModel;
        }
    }
}
