using UnityEngine;
using zaltanix.taskmanager;

namespace zaltanix.kernel
{
    /// <summary>
    /// Sits in each scene the kernel enters and holds the tasks run on entering it, and those run
    /// once when the game leaves it (the kernel restarts the game, or the game quits).
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        public TaskManager enterTasks;
        public TaskManager exitTasks;

        private bool _exited;

        public void Exit()
        {
            if (_exited || exitTasks == null)
            {
                return;
            }
            _exited = true;
            exitTasks.Run();
        }

        private void OnApplicationQuit()
        {
            Exit();
        }
    }
}
