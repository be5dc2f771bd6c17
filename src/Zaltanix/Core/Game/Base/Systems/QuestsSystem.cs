using System;
using UnityEngine;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Statistics;
using zaltanix;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using Zenject;

namespace Zaltanix.Core.Game.Base.Systems
{
    /// <summary>
    /// Follows the quests' goals and claims their rewards. A goal of the check CHECK_STATISTIC in the
    /// GLOBAL context counts a statistic of the player from the value it had when the quest started;
    /// a quest is completed once every goal reaches its value (a quest resolved at the server only
    /// by the server's word).
    /// </summary>
    public class QuestsSystem
    {
        public const string CheckStatistic = "CHECK_STATISTIC";
        public const string ContextGlobal = "GLOBAL";

        [Inject] private IStatisticsProvider _statisticsProvider;
        [Inject] private CallFactory _callFactory;
        [Inject] private IWarehouse<Quest> _questsWarehouse;
        [Inject] private Quest.Factory _questFactory;
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;

        /// <summary>How far a goal has gone since the quest started; 0 for a check or context this system does not follow.</summary>
        public int GetCurrentProgress(string check, string context, string parameter, int initialValue)
        {
            if (check == CheckStatistic && context == ContextGlobal)
            {
                return _statisticsProvider.GetProgressValue(parameter, 0) - initialValue;
            }
            Debug.LogWarning("QuestsSystem: no progress is followed for the check " + check + " in the context " + context);
            return 0;
        }

        /// <summary>Whether the quest is completed; marks it so when its last goal has just been reached.</summary>
        public bool CheckQuestCompletion(Quest quest)
        {
            if (quest.IsCompleted)
            {
                return true;
            }
            if (quest.Template.resolved_at_server)
            {
                return false;
            }
            for (int i = 0; i < quest.ChecksCount; i++)
            {
                int progress = GetCurrentProgress(quest.GetCheckType(i), quest.GetContext(i), quest.GetParameter(i), quest.GetInitialValue(i));
                if (progress < quest.GetTargetValue(i))
                {
                    return false;
                }
            }
            quest.IsCompleted = true;
            return true;
        }

        /// <summary>
        /// Claims a completed quest's reward at the server; a quest not completed fails without a call.
        /// Once claimed, the quests the server gave the group in its place join the quests warehouse.
        /// </summary>
        public void Claim(QuestGroup group, Quest quest, Action<CallQuestsClaim> success, Action<CallQuestsClaim> failure)
        {
            CallQuestsClaim call = _callFactory.Create<CallQuestsClaim>();
            call.questGroup = group.Id;
            call.quest = quest.Id;
            if (quest.IsClaimed || !CheckQuestCompletion(quest))
            {
                call.result = -1;
                call.errorCode = quest.IsClaimed ? ErrorCodes.QuestAlreadyClaimed : ErrorCodes.QuestNotCompleted;
                failure?.Invoke(call);
                return;
            }
            call.Call(reply =>
            {
                AddNewQuests(group);
                success?.Invoke(call);
            }, reply => failure?.Invoke(call));
        }

        private void AddNewQuests(QuestGroup group)
        {
            foreach (string questId in group.Data.quests)
            {
                if (_questsWarehouse.Find(questId) != null)
                {
                    continue;
                }
                QuestDynamicModel data = _gameDynamicModel.GetQuest(questId);
                QuestStaticModel template = data == null ? null : _gameStaticModel.GetQuest(data.template_id);
                if (template != null)
                {
                    _questsWarehouse.Register(questId, _questFactory.Create(template, data));
                }
            }
            _questsWarehouse.ResolvePending();
            group.ResolveReferences();
        }
    }
}
