using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// A view of one model type: UpdateView makes the model the view's model and shows it; Clean
    /// lets go of it when the view goes back to its pool.
    /// </summary>
    public abstract class View<T> : MonoBehaviour, IUpdatableView where T : IModel
    {
        public T Model { get; private set; }

        public GameObject GameObject => gameObject;

        public void UpdateView(T model)
        {
            Model = model;
            Show(model);
        }

        void IUpdatableView.UpdateView(IModel model)
        {
            UpdateView((T)model);
        }

        protected abstract void Show(T model);

        public virtual void Clean()
        {
            Model = default(T);
        }
    }
}
