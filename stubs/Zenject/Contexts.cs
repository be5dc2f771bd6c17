// Stand-in for Zenject's contexts and installers: ProjectContext (one for the program, built by
// the function the program sets, as Zenject loads its prefab), SceneContext (one a scene, a child
// container of the project's, or of another scene's by contract names), MonoInstaller and ZenjectBinding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    /// <summary>Binds a component when its context is installed; added later, as the tests do, it does nothing.</summary>
    public class ZenjectBinding : MonoBehaviour { }

    public abstract class Context : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public abstract DiContainer Container { get; }

        /// <summary>Runs the installers, then injects every behaviour under the given roots.</summary>
        protected void Install(IEnumerable<GameObject> roots)
        {
            foreach (MonoInstaller installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (GameObject root in roots)
                foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Container.QueueForInject(b);
            Container.ResolveRoots();
        }
    }

    [DefaultExecutionOrder(-10000)]
    public class ProjectContext : Context
    {
        static ProjectContext _instance;
        DiContainer _container;

        /// <summary>Builds the project context's object with its installers (not Zenject's: it stands for the ProjectContext prefab).</summary>
        public static Func<GameObject> Prefab;

        static ProjectContext()
        {
            Engine.Resetting += () => _instance = null;
        }

        public override DiContainer Container => _container;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance != null) return _instance;
                GameObject go = null;
                Engine.Suspended(() => go = Prefab != null ? Prefab() : new GameObject("ProjectContext", typeof(ProjectContext)));
                Engine.DontDestroyOnLoad(go);
                _instance = go.GetComponent<ProjectContext>();
                _instance._container = new DiContainer();
                _instance.Install(new[] { go });
                Engine.Awaken(go);
                return _instance;
            }
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        DiContainer _container;

        /// <summary>The names by which the contexts of scenes loaded later find this one as their parent.</summary>
        public List<string> ContractNames = new List<string>();

        /// <summary>When set, the container is the child of the loaded scene context that has one of these contract names, not of the project's.</summary>
        public List<string> ParentContractNames = new List<string>();

        public override DiContainer Container => _container;

        void Awake()
        {
            DiContainer parent = ParentContractNames.Count == 0 ? ProjectContext.Instance.Container
                : FindObjectsOfType<SceneContext>().FirstOrDefault(c => c.ContractNames.Intersect(ParentContractNames).Any())?.Container
                ?? throw new ZenjectException("No loaded SceneContext has the contract names " + string.Join(", ", ParentContractNames));
            _container = new DiContainer(parent);
            Install(gameObject.scene.GetRootGameObjects());
        }

        void Start()
        {
            foreach (IInitializable initializable in _container.ResolveLocal<IInitializable>()) initializable.Initialize();
        }
    }
}
