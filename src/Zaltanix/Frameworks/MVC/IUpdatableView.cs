using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>A view of any model type, as the pools by type hand them out.</summary>
    public interface IUpdatableView
    {
        GameObject GameObject { get; }

        /// <summary>Shows the model, which becomes the view's model.</summary>
        void UpdateView(IModel model);

        /// <summary>Lets go of the model, before the view goes back to its pool.</summary>
        void Clean();
    }
}
