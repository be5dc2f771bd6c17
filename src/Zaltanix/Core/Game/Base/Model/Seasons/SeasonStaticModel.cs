namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>A season: when it runs (unix times, the end excluded) and the ids of its rewards.</summary>
    public class SeasonStaticModel
    {
        public string id;
        public int start_date;
        public int end_date;
        public string[] rewards = new string[0];
    }
}
