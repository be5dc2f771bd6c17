using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// The runtime objects of one kind, keyed by id. An object registered that implements
    /// IResolvable stays pending until ResolvePending links it to the objects it refers to, so
    /// that objects registered together can refer to each other whatever their order.
    /// </summary>
    public interface IWarehouse<T> : IEnumerable<T>
    {
        /// <summary>Adds the object under the id, replacing any object already there.</summary>
        void Register(string id, T value);

        void RegisterAndResolve(string id, T value);

        /// <summary>The object with the id, or the default value when there is none.</summary>
        T Find(string id);

        void Unregister(string id);

        void Clear();

        /// <summary>Resolves the references of the objects registered since the last resolve.</summary>
        void ResolvePending();

        /// <summary>Resolves the references of every object, pending or not.</summary>
        void ResolveAllReferences();
    }
}
