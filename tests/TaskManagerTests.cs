/*
 * Checks that TaskManager runs its tasks one after another and marks boot complete only after the
 * last one. Tasks are Unity components added to new GameObjects and listed in manager.tasks. Time
 * advances only through Engine.Run. Each task records its start in a shared static list.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Game.Tests
{
    public class TaskManagerTests : PlayerTest
    {
        /// <summary>
        /// Static because the task components have no reference to the test; the test clears it
        /// first.
        /// </summary>
        private static readonly List<string> Started = new List<string>();

        /// <summary>Completes one second after it starts.</summary>
        private class SlowTask : Task
        {
            protected override void DoStart()
            {
                Started.Add(name);
                // Done runs one second of engine time later, so the manager cannot start the next
                // task before then.
                Invoke(nameof(Done), 1f);
            }

            private void Done() => Complete();
        }

        private class OnceTask : Task
        {
            protected override void DoStart()
            {
                Started.Add(name);
                // dontRunAgain makes the manager skip this task on later runs.
                dontRunAgain = true;
                Complete();
            }
        }

        private static T AddTask<T>(TaskManager manager, string name) where T : Task
        {
            T task = new GameObject(name).AddComponent<T>();
            manager.tasks.Add(task);
            return task;
        }

        [Fact]
        public void TasksRunOneAfterTheOtherAndBootCompletesAfterTheLast()
        {
            Started.Clear();
            TaskManager manager = new GameObject("EnterTasks").AddComponent<TaskManager>();
            AddTask<SlowTask>(manager, "first");
            AddTask<OnceTask>(manager, "second");

            manager.Run();
            // At 0.5 s only first has started, and boot is not done.
            Engine.Run(0.5f);
            Assert.Equal(new[] { "first" }, Started);
            Assert.False(manager.bootCompleted);

            // At 1.5 s first has finished at 1 s, and second has run and completed at once, so
            // boot is complete.
            Engine.Run(1f);
            Assert.Equal(new[] { "first", "second" }, Started);
            Assert.True(manager.bootCompleted);

            // A second run skips the task that asked not to run again.
            manager.Run();
            // first starts again and finishes within the 1.5 s; second is not added, and
            // bootCompleted stays true.
            Engine.Run(1.5f);
            Assert.Equal(new[] { "first", "second", "first" }, Started);
            Assert.True(manager.bootCompleted);
        }
    }
}
