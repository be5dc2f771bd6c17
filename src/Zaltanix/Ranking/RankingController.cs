using System.Collections.Generic;

namespace zaltanix.ranking
{
    /// <summary>Holds a ranking's entries, in order.</summary>
    public class RankingController<T>
    {
        public List<T> ranking = new List<T>();
    }
}
