using System;
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Bundles
{
    /// <summary>
    /// Work run as a coroutine of a behaviour, then the actions chained with Then, in order, once it
    /// succeeded. The work reports its failure through the callback it is given, which stops the chain.
    /// </summary>
    public class RepositoryTask
    {
        private readonly UnityEngine.MonoBehaviour _runner;
        private readonly Func<Action<object>, IEnumerator> _work;
        private readonly Action<object> _onError;
        private readonly List<Action> _then = new List<Action>();

        public RepositoryTask(UnityEngine.MonoBehaviour runner, Func<Action<object>, IEnumerator> work, Action<object> onError)
        {
            _runner = runner;
            _work = work;
            _onError = onError;
        }

        public RepositoryTask Then(Action next)
        {
            _then.Add(next);
            return this;
        }

        public void Run()
        {
            _runner.StartCoroutine(RunAll());
        }

        private IEnumerator RunAll()
        {
            bool failed = false;
            yield return _work(error =>
            {
                failed = true;
                _onError?.Invoke(error);
            });
            if (failed)
            {
                yield break;
            }
            foreach (Action next in _then)
            {
                next();
            }
        }
    }
}
