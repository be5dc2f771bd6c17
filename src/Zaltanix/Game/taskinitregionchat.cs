/*
 * Startup task that does nothing but complete as soon as it starts.
 */
using zaltanix.taskmanager;

namespace zaltanix.game
{
    public class TaskInitRegionChat : Task
    {
        protected override void DoStart()
        {
            Complete();
        }
    }
}
