/*
 * Startup task that publishes an EventRequestToken on the global message bus; this method does not
 * call Complete.
 */
using zaltanix.game.remotepush;
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zenject;

public class TaskDemandToken : zaltanix.taskmanager.Task
{
    [Inject] private IMessageBusGlobalSubscriber _messageBus;

    protected override void DoStart()
    {
        _messageBus.Notify(new EventRequestToken());
    }
}
