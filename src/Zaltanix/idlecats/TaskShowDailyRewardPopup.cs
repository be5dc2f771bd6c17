/*
 * Startup task that shows the daily reward popup when the first daily quest is completed but not
 * yet claimed, then completes once the popup is hidden. Any failed check completes the task at
 * once without showing anything: a running tutorial, the main tutorial shown this session, offline
 * play, a missing or empty DAILY_QUEST group, or a quest that is unfinished or already claimed.
 */
using System.Collections;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Kernel.Services.Time;
using zaltanix.taskmanager;
using zaltanix.ui;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats
{
public class TaskShowDailyRewardPopup : Task
{
    [Inject(Id = "localplayer")]
    private corebase.user.UserModel _userModel;

    [Inject]
    private MenuProvider _menuProvider;

    [Inject]
    private QuestsGroupsWarehouse _questsGroupsWarehouse;

    protected override void DoStart()
    {
        if (_userModel.isTutorialRunning || _userModel.wasMainTutorialShownThisSession || _userModel.isOffline)
        {
            Complete();
            return;
        }

        QuestGroup questGroup = _questsGroupsWarehouse.Find("DAILY_QUEST");
        if (questGroup == null || questGroup.Data.quests == null || questGroup.Data.quests.Length == 0)
        {
            Complete();
            return;
        }

        // Only the first quest listed in the group decides whether the popup appears.
        string questName = questGroup.Data.quests[0];
        Quest quest = questGroup.Quests[questName];

        if (quest == null || (!quest.IsCompleted || quest.IsClaimed))
        {
            Complete();
            return;
        }

        StartCoroutine("ShowDailyRewardAndWait");
    }

    private IEnumerator ShowDailyRewardAndWait()
    {
        DailyRewardPopup _dailyRewardPopup = _menuProvider.GetMenuNow<DailyRewardPopup>("DailyRewardPopup");
        
        _dailyRewardPopup.Show();

        while (_dailyRewardPopup.isVisible)
            yield return null;

        Complete();
    }
}
}
