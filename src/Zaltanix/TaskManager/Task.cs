using UnityEngine;

namespace zaltanix.taskmanager
{
    /// <summary>
    /// One step of a scene's start: the TaskManager calls DoStart once the scene's injection is done,
    /// and waits for Complete before it starts the next task.
    /// </summary>
    public class Task : MonoBehaviour
    {
        /// <summary>A task that has run once is skipped when its sequence runs again.</summary>
        public bool dontRunAgain;

        public bool isCompleted { get; private set; }

        public bool hasRun { get; private set; }

        internal void Run()
        {
            isCompleted = false;
            hasRun = true;
            DoStart();
        }

        protected virtual void DoStart()
        {
            Complete();
        }

        protected void Complete()
        {
            isCompleted = true;
        }
    }
}
