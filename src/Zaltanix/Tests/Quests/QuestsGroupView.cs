/*
 * Displays a quest group: its id as the title and one QuestView per non-null quest. Each view
 * comes from the injected QuestController and is placed under the quests container. The views are
 * remembered so Clean can return them all to that controller.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.MVC;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class QuestsGroupView : View<QuestGroup>
    {
        [SerializeField] private TextMeshProUGUI _titleLabel = null;
        [SerializeField] private Transform _questsContainer = null;

        [Inject] private QuestController _questController = null;

        private List<QuestView> _questsViews = null;
        
        protected override void Show(QuestGroup model)
        {
            _titleLabel.text = model.Id;

            if (_questsViews == null)
            {
                _questsViews = new List<QuestView>();
            }
            
            foreach (KeyValuePair<string, Quest> keyValuePair in model.Quests)
            {
                if (keyValuePair.Value == null)
                {
                    continue;
                }
                
                QuestView questView = _questController.Show(keyValuePair.Value);
                // SetParent keeps the view's world position by default.
                questView.transform.SetParent(_questsContainer);
                
                _questsViews.Add(questView);
            }
        }

        public override void Clean()
        {
            // The list is created in Show, so Clean expects Show to have run on this view first.
            for (int i = 0; i < _questsViews.Count; i++)
            {
                _questController.FreeView(_questsViews[i]);
            }
            
            _questsViews.Clear();
        }
    }
}
