using UnityEngine;
using Zenject;

namespace zaltanix.injection
{
    /// <summary>
    /// Injects the components of objects made at run time (pooled or instantiated). The one a
    /// scene's container makes is InjectionSystem.Zenject, and it injects from that container.
    /// </summary>
    public class InjectionSystem
    {
        private DiContainer _container;

        public static InjectionSystem Zenject { get; private set; }

        [Inject]
        private void OnInject(DiContainer container)
        {
            _container = container;
            Zenject = this;
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                _container.Inject(behaviour);
            }
        }
    }
}
