/*
 * Startup task that credits money earned while the player was away, then shows a welcome-back
 * popup with the old balance, the time away and the amount earned. Earnings run from the saved
 * model timestamp to the current server time, and a negative saved timestamp completes the task
 * with nothing credited. The popup is skipped when the absence is shorter than MIN_TIME, nothing
 * was earned, or a tutorial is running. A tutorial that starts while the popup is open closes it.
 */
using System.Collections;
using UnityEngine;
using Zenject;
using zaltanix.taskmanager;
using zaltanix.ui;
using zaltanix.coreserver.controllers;
using zaltanix.corebase.user;

namespace zaltanix.idlecats
{
public class TaskShowWelcomeBackPopup : Task
{
	private const int MIN_TIME = 120;
	
    [Inject]
    private FarmSystem _farmSystem;

    [Inject]
    private GameController _gameController;

    [Inject]
    private MenuProvider _menuProvider;	

    [Inject]
    private ServerTimeController _serverTimeController;    

    [Inject(Id = "localplayer")]
    private UserModel _userModel;

    protected override void DoStart()
    {
        int timestamp = _gameController.model.timestamp;
        if (timestamp < 0)
        {
            Complete();
            return;
        }

        int time = _serverTimeController.GetServerTimestamp();
        double moneyEarned = _farmSystem.CalculateSilosMoneyEarned(timestamp, time);
        double oldMoney = _gameController.model.currentMoney;
        // Money is added before the popup checks, so it is credited even when no popup follows.
        _gameController.model.AddMoney(moneyEarned);

        int lapsedTime = time - timestamp;
        // Example: saved 1000 and server 1100 give 100, which is under MIN_TIME, so only the money
        // is added.
        if ((lapsedTime < MIN_TIME) || (moneyEarned == 0) || (_userModel.isTutorialRunning))
        {
            Complete();
            return;
        }            

        StartCoroutine(WaitAndShowWelcomeBackPopup(oldMoney, lapsedTime, moneyEarned));
    }

    private IEnumerator WaitAndShowWelcomeBackPopup(double oldMoney, int timeLapsed, double moneyEarned)
    {
        yield return null; // wait 1 Update tick before showing popup

        if (_userModel.isTutorialRunning)    // Yes, check it again!
        {
            Complete();
            yield break;
        }

        WelcomeBackPopup _welcomeBackPopup = _menuProvider.GetMenuNow<WelcomeBackPopup>("WelcomeBackPopup");

        _welcomeBackPopup.SetOldMoney(oldMoney);
        _welcomeBackPopup.SetTimeLapsed(timeLapsed);
        _welcomeBackPopup.SetMoneyEarned(moneyEarned);
        _welcomeBackPopup.Show();

        while (_welcomeBackPopup.isVisible)
        {
            if (_userModel.isTutorialRunning)
            {
                // Closes the popup through its continue handler rather than just hiding it.
                _welcomeBackPopup.OnContinueButtonClick();
                Complete();
                yield break;
            }

            yield return null;
        }

        Complete();
    }
}
} // zaltanix.idlecats
