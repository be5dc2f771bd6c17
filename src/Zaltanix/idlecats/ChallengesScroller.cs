/*
 * Feeds an EnhancedScroller one row per challenge group id, from 0 up to the group template's
 * groups_count minus 1. Show builds two parallel lists. A group that has a quest in the active
 * data becomes a CHALLENGE row pointing at that quest's index in Data.quests. Any other group
 * becomes a COMPLETED row pointing at an index in Template.quests. The scroller callbacks then
 * read both lists by row index to choose the height and the widget type and to fill recycled
 * widgets. Each frame, Update refreshes the progress of the visible challenge rows. Hide clears
 * the lists, so calling Show twice without Hide appends duplicate rows.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.Quests.Warehouses;
using zaltanix.injection;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats {
    public class ChallengesScroller : MonoBehaviour, IEnhancedScrollerDelegate {
        public enum eCellType {
            CHALLENGE,
            COMPLETED
        }

        public EnhancedScroller enhancedScroller;
        public ChallengeWidget challengeWidgetPrefab;
        public CompletedChallengeWidget completedChallengeWidgetPrefab;

        [Inject]
        private GameStaticModel _gameStaticModel;

        [Inject]
        private QuestsGroupsWarehouse _questsGroupsWarehouse;

        private QuestGroup _questGroup;
        /// <summary>
        /// Parallel to _challengeIndexes: entry n of each describes row n. Which quest array the
        /// index refers to depends on the cell type.
        /// </summary>
        private readonly List<eCellType> _cellTypes = new List<eCellType>();
        private readonly List<int> _challengeIndexes = new List<int>();
        /// <summary>
        /// Handed to each challenge cell when it is filled, so setting it after rows are shown
        /// affects only cells filled later.
        /// </summary>
        private ChallengeWidget.OnClaimChallenge _claimCallback;

        public List<eCellType> cellTypes {
            get {
                return _cellTypes;
            }
        }

        public void SetClaimCallback(ChallengeWidget.OnClaimChallenge newClaimCallback) {
            _claimCallback = newClaimCallback;
        }

        public void Show() {
            gameObject.SetActive(true);

            enhancedScroller.Delegate = this;

            _questGroup = _questsGroupsWarehouse.Find("CHALLENGES");
            QuestGroupStaticModel questGroupStaticModel = _questGroup.Template;
            // Here the row index and the group id are the same number, so row n shows group n.
            for (int dataIndex = 0; dataIndex < questGroupStaticModel.groups_count; dataIndex++) {
                bool foundChallengeGroup = false;
                // The first active quest whose group id matches wins, and the row records its
                // position in Data.quests.
                for (int i = 0; i < _questGroup.Data.quests.Length; i++) {
                    string questId = _questGroup.Data.quests[i];
                    Quest quest = _questGroup.Quests[questId];
                    if (quest.Template.group_id == dataIndex) {
                        foundChallengeGroup = true;
                        _cellTypes.Add(eCellType.CHALLENGE);
                        _challengeIndexes.Add(i);
                        break;
                    }
                }

                if (foundChallengeGroup) {
                    continue;
                }

                _cellTypes.Add(eCellType.COMPLETED);
                // Defaults to the last template quest for the case where no later group exists.
                int completedChallengeIndex = _questGroup.Template.quests.Length - 1;
                for (int i = 0; i < _questGroup.Template.quests.Length; i++) {
                    string questId = _questGroup.Template.quests[i];
                    QuestStaticModel questStaticModel = _gameStaticModel.GetQuest(questId);
                    // Takes the quest just before the first template quest with a higher group id.
                    // With template group ids [0,0,1,1,2] and group 1, the first higher id is at
                    // i=4, so the index is 3. For group 2 nothing is higher and the default of 4
                    // is kept.
                    if (questStaticModel.group_id > dataIndex) {
                        completedChallengeIndex = i - 1;
                        break;
                    }
                }
                _challengeIndexes.Add(completedChallengeIndex);
            }

            // Reloads only after both lists are complete, so the row count and the cell callbacks
            // see the same data.
            enhancedScroller.ReloadData();
        }

        public void Hide() {
            gameObject.SetActive(false);
            _cellTypes.Clear();
            _challengeIndexes.Clear();
            _questGroup = null;
            _claimCallback = null;
        }

        public int GetNumberOfCells(EnhancedScroller scroller) {
            return _cellTypes.Count;
        }

        /// <summary>
        /// The fixed row heights are 620 for a challenge and 220 for a completed group. The final 0
        /// is not reached for either enum value.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            switch (_cellTypes[dataIndex]) {
                case eCellType.CHALLENGE: {
                    return 620.0f;
                }

                case eCellType.COMPLETED: {
                    return 220.0f;
                }
            }

            return 0.0f;
        }

        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            eCellType cellType = _cellTypes[dataIndex];

            IEnhancedScrollerCellView cellView = null;
            switch (cellType) {
                case eCellType.CHALLENGE: {
                    cellView = GetChallengeWidget(scroller, dataIndex, cellIndex);
                    break;
                }

                case eCellType.COMPLETED: {
                    cellView = GetCompletedChallengeWidget(scroller, dataIndex, cellIndex);
                    break;
                }
            }

            return cellView;
        }

        /// <summary>
        /// Cell views are recycled by the scroller. Each view is injected once and then flagged, so
        /// injection runs only for newly created views and only when Zenject is available.
        /// </summary>
        private IEnhancedScrollerCellView GetChallengeWidget(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            ChallengeWidget cellView = (ChallengeWidget)scroller.GetCellView(challengeWidgetPrefab);
            if (!cellView.isInjected && InjectionSystem.Zenject != null) {
                InjectionSystem.Zenject.InjectGameObject(cellView.gameObject);
                cellView.isInjected = true;
            }

            int challengeIndex = _challengeIndexes[dataIndex];
            // For CHALLENGE rows the stored index points into the live Data.quests.
            string questId = _questGroup.Data.quests[challengeIndex];
            Quest quest = _questGroup.Quests[questId];
            cellView.name = "Cell " + dataIndex.ToString();
            cellView.dataIndex = dataIndex;
            cellView.cellIndex = cellIndex;
            cellView.SetQuestGroup(_questGroup);
            cellView.SetQuestModel(quest);
            cellView.SetClaimCallback(_claimCallback);
            cellView.Show();

            return cellView;
        }

        private IEnhancedScrollerCellView GetCompletedChallengeWidget(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            CompletedChallengeWidget cellView = (CompletedChallengeWidget)scroller.GetCellView(completedChallengeWidgetPrefab);
            if (!cellView.isInjected && InjectionSystem.Zenject != null) {
                InjectionSystem.Zenject.InjectGameObject(cellView.gameObject);
                cellView.isInjected = true;
            }

            int challengeIndex = _challengeIndexes[dataIndex];
            // For COMPLETED rows the same list holds an index into Template.quests, read as a
            // static quest model.
            string questId = _questGroup.Template.quests[challengeIndex];
            QuestStaticModel questStaticModel = _gameStaticModel.GetQuest(questId);
            cellView.name = "Cell " + dataIndex.ToString();
            cellView.dataIndex = dataIndex;
            cellView.cellIndex = cellIndex;
            cellView.SetQuestStaticModel(questStaticModel);
            cellView.Show();

            return cellView;
        }

        private void Update() {
            // Refreshes challenge widgets that are currently in the viewport
            for (int i = 0; i < enhancedScroller.activeCellViews.Count; i++) {
                IEnhancedScrollerCellView cellView = enhancedScroller.activeCellViews[i];
                // Uses each visible cell's dataIndex, so the lists must still be filled while the
                // scroller has active cells.
                eCellType cellType = _cellTypes[cellView.dataIndex];
                if (cellType == eCellType.CHALLENGE) {
                    ChallengeWidget challengeWidget = (ChallengeWidget)cellView;
                    challengeWidget.RefreshProgress();
                }
            }
        }
    }
}
