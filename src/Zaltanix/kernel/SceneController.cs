using UnityEngine;
using zaltanix.taskmanager;

namespace zaltanix.kernel
{
    /// <summary>Sits in each scene the kernel enters and holds the tasks run on entering it.</summary>
    public class SceneController : MonoBehaviour
    {
        public TaskManager enterTasks;
    }
}
