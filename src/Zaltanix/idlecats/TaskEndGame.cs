/*
 * Disables the game controller and then completes the task at once.
 */
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.idlecats {
  public class TaskEndGame : Task {

    [Inject] private GameController _gameController;

    protected override void DoStart() {
      _gameController.Disable();
      Complete();
    }
  }
}
