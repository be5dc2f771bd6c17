using System.Collections.Generic;

namespace zaltanix.idlecats
{
    /// <summary>The run-time models of a system, in the order they were added.</summary>
    public class ModelManager<T> where T : IModelType
    {
        public List<T> models = new List<T>();
    }
}
