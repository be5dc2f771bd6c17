using System;
using zaltanix.corebase;

namespace zaltanix.test.gamedata
{
    /// <summary>The shape of the game data test's JSON file: {"gameData": static model}.</summary>
    [Serializable]
    public class TestData
    {
        public IGameStaticModel gameData;
    }
}
