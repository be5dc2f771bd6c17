using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace zaltanix.taskmanager
{
    /// <summary>
    /// Runs a scene's tasks one after the other, each once the one before it completed; bootCompleted
    /// is set when the last one has.
    /// </summary>
    public class TaskManager : MonoBehaviour
    {
        public List<Task> tasks = new List<Task>();

        public bool bootCompleted { get; private set; }

        public void Run()
        {
            bootCompleted = false;
            StartCoroutine(RunTasks());
        }

        private IEnumerator RunTasks()
        {
            foreach (Task task in tasks.ToList())
            {
                if (task.dontRunAgain && task.hasRun)
                {
                    continue;
                }

                Debug.Log("[TaskManager] " + name + ": " + task.GetType().Name + " started");
                task.Run();
                while (!task.isCompleted)
                {
                    yield return null;
                }
                Debug.Log("[TaskManager] " + name + ": " + task.GetType().Name + " completed");
            }

            bootCompleted = true;
            Debug.Log("[TaskManager] " + name + ": bootCompleted");
        }
    }
}
