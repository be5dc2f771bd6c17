using zaltanix.taskmanager;
using zaltanix.ui;
using zaltanix.ui.events;
using Zaltanix.Messaging;
using Zaltanix.Kernel.Services.Time;
using Zenject;

namespace zaltanix.idlecats
{
/// <summary>
/// Completes straight away but leaves the subscription in place until its scene ends, so the
/// quit popup is shown for every later EventShowQuitDialog.
/// </summary>
public class TaskShowQuitDialog : Task
{
    [Inject] private IMessageBus _messageBus;

    [Inject] protected MenuProvider _menuProvider;

    protected override void DoStart()
    {
        _messageBus.Subscribe<EventShowQuitDialog>(ShowQuitPopup);

        Complete();
    }

    private void ShowQuitPopup(IMessageBusEvent ev)
    {
        QuitPopup _quitPopup = _menuProvider.GetMenuNow<QuitPopup>("QuitPopup");
        _quitPopup.Show();
    }

    private void OnDestroy()
    {
        _messageBus.UnSubscribe<EventShowQuitDialog>(ShowQuitPopup);
    }
}
}
