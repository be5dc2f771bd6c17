/*
 * Shows every quest group held in the injected warehouse through the group controller and parents
 * each group view under the groups container. Injection must have happened before Show is called.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using UnityEngine;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class QuestsMenu : MonoBehaviour
    {
        [SerializeField] private Transform _groupsContainer = null;
        
        [Inject] private QuestsGroupController _questsGroupController = null;
        [Inject] private IWarehouse<QuestGroup> _questsGroupWarehouse = null;

        public void Show()
        {
            foreach (QuestGroup questGroup in _questsGroupWarehouse)
            {
                QuestsGroupView groupView = _questsGroupController.Show(questGroup);
                groupView.transform.SetParent(_groupsContainer);
            }
        }
    }
}
