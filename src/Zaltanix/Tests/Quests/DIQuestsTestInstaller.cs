/*
 * Binds what the quest test scene needs: a message bus, factories that build Quest and QuestGroup
 * from their static and dynamic models, the game models, the scene's quest controllers and menu,
 * the quest warehouses and QuestsSystem. The controllers and menu come from fields set in the
 * scene, so they must be assigned in the inspector.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Game;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class DIQuestsTestInstaller : MonoInstaller
    {
        [SerializeField] private QuestsGroupController _questsGroupController = null;
        [SerializeField] private QuestController _questController = null;
        [SerializeField] private QuestsMenu _questsMenu = null;
        
        public override void InstallBindings()
        {
            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            
            Container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            Container.BindFactory<QuestGroupStaticModel,QuestGroupDynamicModel, QuestGroup, QuestGroup.Factory>();
         
            Container.Bind<zaltanix.corebase.IGameStaticModel>().To<GameStaticModel>().AsSingle();
            // The "localplayer" id must match the id used when resolving IGameDynamicModel.
            // Zenject keeps one instance per concrete type for AsSingle, so this binding and the
            // plain GameDynamicModel binding below share the same object, as do the two
            // GameStaticModel bindings.
            Container.Bind<zaltanix.corebase.IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

            Container.Bind<QuestsGroupController>().FromInstance(_questsGroupController).AsSingle();
            Container.Bind<QuestController>().FromInstance(_questController).AsSingle();
            Container.Bind<QuestsMenu>().FromInstance(_questsMenu).AsSingle();
            
            Container.Bind<IWarehouse<Quest>>().To<QuestsWarehouse>().AsSingle();
            Container.Bind<IWarehouse<QuestGroup>>().To<QuestsGroupsWarehouse>().AsSingle();
            
            Container.Bind<QuestsSystem>().AsSingle();
            
            Container.Bind<GameStaticModel>().AsSingle();
            Container.Bind<GameDynamicModel>().AsSingle();
        }
    }
}
