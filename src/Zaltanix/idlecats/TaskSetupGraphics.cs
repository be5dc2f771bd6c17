/*
 * Caps the frame rate at 60, stops the screen from sleeping, then completes at once.
 */
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats {
  public class TaskSetupGraphics : Task {

    protected override void DoStart() {
      Application.targetFrameRate = 60;
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
      Complete();
    }
  }
}
