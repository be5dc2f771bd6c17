using UnityEngine;
using Zenject;

namespace Zaltanix.Tests
{
    /// <summary>
    /// The base of the framework's own tests: on Start it injects itself from its scene's context,
    /// then sets its data up and runs; its data is cleaned when the test object goes away.
    /// </summary>
    public abstract class Test : MonoBehaviour
    {
        private bool _dataSet;

        protected virtual void Start()
        {
            SceneContext scene = FindObjectOfType<SceneContext>();
            scene.Container.Inject(this);
            SetupData();
            _dataSet = true;
            DoTest();
        }

        protected virtual void OnDestroy()
        {
            if (_dataSet)
            {
                _dataSet = false;
                CleanData();
            }
        }

        protected virtual void SetupData()
        {
        }

        protected abstract void DoTest();

        protected virtual void CleanData()
        {
        }
    }
}
