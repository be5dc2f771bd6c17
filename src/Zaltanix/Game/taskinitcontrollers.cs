/*
 * Startup task that initializes the pooled-by-type controller, marks itself not to run again, and
 * completes.
 */
using Zaltanix.Frameworks.MVC;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.game
{
	public class TaskInitControllers : Task
	{
		[Inject] PooledByTypeController pooledByTypeController;

		protected override void DoStart()
		{
			dontRunAgain = true;
			pooledByTypeController.Initialize();
			
			Complete();
		}
	}
}
