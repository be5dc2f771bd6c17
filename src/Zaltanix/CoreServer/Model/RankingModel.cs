namespace zaltanix.coreserver.model
{
    /// <summary>A player's place in a ranking.</summary>
    public class RankingModel
    {
        public string id;
        public string nick;
        public int score;
        public int position;
    }
}
