/*
 * Startup task that waits for the main menu to be visible, then shows the popup for the first sale
 * active at the current server time, at most once a session, and completes when that popup closes.
 * A sale whose id is "-" is not shown. A running tutorial, the main tutorial shown this session,
 * offline play or a sale already shown this session skip the popup and complete at once.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Sales;
using zaltanix.taskmanager;
using zaltanix.ui;
using Zenject;

namespace zaltanix.idlecats
{
public class TaskShowSalePopup : Task
{
    [Inject(Id = "localplayer")]
    private corebase.user.UserModel _userModel;

    [Inject]
    private MenuProvider _menuProvider;
    [Inject]
    private coreserver.controllers.ServerTimeController _serverTimeController;
    [Inject(Id = "localplayer")]
    private GameDynamicModel _gameDynamicModel;

    protected override void DoStart()
    {
        StartCoroutine("ShowSaleAndWait");
    }

    private IEnumerator ShowSaleAndWait()
    {
        MainMenu _mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
        while (!_mainMenu.isVisible)
        {
            yield return null;
        }
        yield return null;
        if (!_userModel.isTutorialRunning && !_userModel.wasMainTutorialShownThisSession && !_userModel.isOffline && !_userModel.wasSaleShownThisSession)
        {
            // The session flag is set before any active sale is found, so even a run that finds
            // none stops later runs from showing a sale.
            _userModel.wasSaleShownThisSession = true;
            SalePopup _salePopup = _menuProvider.GetMenuNow<SalePopup>("SalePopup");

            int serverTimestamp = _serverTimeController.GetServerTimestamp();
            List<SaleDynamicModel> saleDynamicModels = new List<SaleDynamicModel>();
            foreach (string sale in _gameDynamicModel.Sales)
            {
                var saleDynamicModel = _gameDynamicModel.GetSale(sale);
                // Start is inclusive and end exclusive: with start 100 and end 200, timestamps 100
                // and 199 qualify and 200 does not.
                if (serverTimestamp >= saleDynamicModel.start_time && serverTimestamp < saleDynamicModel.end_time)
                {
                    saleDynamicModels.Add(saleDynamicModel);
                }
            }

            if (saleDynamicModels.Count > 0)
            {
                SaleDynamicModel saleDynModel = saleDynamicModels[0];
                if (saleDynModel.id != "-")
                {
                    _salePopup.SetSaleDynamicModel(saleDynModel);
                    _salePopup.Show();
                }
            }

            while (_salePopup.isVisible)
                yield return null;

                Complete();
        }
        else
        {
            Complete();
        }
    }
}
}
