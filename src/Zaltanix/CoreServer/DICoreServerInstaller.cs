using System;
using System.Linq;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;

namespace zaltanix.coreserver
{
    /// <summary>
    /// The server client's project bindings: the settings, the web engine, the server clock, the
    /// local user, and every call of the framework (zaltanix.coreserver.*, Zaltanix.Core.*), each
    /// injection of one a new call; a game's own calls are bound by the game's installers.
    /// </summary>
    public class DICoreServerInstaller : MonoInstaller
    {
        public CoreServerSettings settings = new CoreServerSettings();

        public override void InstallBindings()
        {
            Container.Bind<CoreServerSettings>().FromInstance(settings).AsSingle();
            Container.Bind<IWebCallEngine>().To<WebCallEngine>().AsSingle();
            Container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle();
            Container.Bind<ICallGeoIp>().To<CallGeoIp>().AsSingle();
            Container.Bind<ICallUserController>().To<CallUserController>().AsSingle();

            Container.Bind<UserModel>().WithId("localplayer").To<UserModel>().AsSingle();
            Container.Bind<UserView>().WithId("localUserView").To<UserView>().AsSingle();
            Container.Bind<UserController>().AsSingle();

            Container.Bind<CallFactory>().AsSingle();
            foreach (Type call in typeof(CallBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(CallBase)) && !t.IsAbstract && IsFrameworkCall(t)))
            {
                Container.Bind(call);
            }
            Container.BindFactory<CallUserRegister, CallUserRegister.Factory>();
            Container.BindFactory<CallUserConvertResource, CallUserConvertResource.Factory>();
            Container.BindFactory<CallPurchaseSale, CallPurchaseSale.Factory>();
        }

        private static bool IsFrameworkCall(Type call)
        {
            string space = call.Namespace ?? string.Empty;
            return space.StartsWith("zaltanix.coreserver") || space.StartsWith("Zaltanix.Core");
        }
    }
}
