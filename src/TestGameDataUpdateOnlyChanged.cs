using UnityEngine;
using static IntegrationTest;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.calls;
using Zaltanix.Kernel;
using zaltanix.kernel;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls.user;
using zaltanix.corebase;
using System;
using Zenject;
using zaltanix.corebase.user;

[TimeoutAttribute(30)]
[DynamicTest("TestWebEngine")]
public class TestGameDataUpdateOnlyChanged : MonoBehaviour
{
    public IWebCallEngine webEngine;

    [Inject]
    public CallUserRegister callRegister;

    private DiContainer Container;
    private UserController userController;
    private UserView userView;

    void Start()
    {
        gameObject.AddComponent<ZenjectBinding>();
        DoTest();
    }

    public void DoTest()
    {
        var scene = UnityEngine.Object.FindObjectOfType<SceneContext>();
        Container = scene.Container;
        webEngine = Container.Resolve<IWebCallEngine>();

        callRegister = Container.Resolve<CallUserRegister>();
        userController = Container.Resolve<UserController>();
        userView = Container.Resolve<UserView>("localUserView");
        Kernel kernel = Container.Resolve<Kernel>();

        // Eliminamos los datos en el cliente
        kernel.gameData.Clear();

        // Hacemos una petición de register para inicializar UserModel de servidor y rescatar los datos de GameData
        callRegister.device = "EDITOR TEST DEVICE";
        callRegister.Call(
          (CallBase callObject) =>
          {
              CallUserRegister callRegister = (CallUserRegister)callObject;
              if (!userController.GetNick().StartsWith("guest") || string.IsNullOrEmpty(callRegister.session))
              {
                  Fail();
              }
              else
              {
                  DoManipulateCrcAndUpdate();
              }
          },
          (CallBase callObject) =>
          {
              Fail();
          });
    }

    private void DoManipulateCrcAndUpdate()
    {
        Kernel kernel = Container.Resolve<Kernel>();
        // Modificar un dato de una InApp
        string inAppSelected = string.Empty;
        // Only the first in-app is tampered with; the loop breaks right after.
        foreach (string inAppName in kernel.gameData.InApps)
        {
            inAppSelected = inAppName;
            InAppStaticModel inApp = kernel.gameData.GetInApp(inAppName);
            inApp.amount1 = 55555;
            break;
        }

        // With no in-apps the test fails here, yet execution still continues into the next steps.
        if (string.IsNullOrEmpty(inAppSelected))
            Fail("No se ha podido manipular una InApp");

        // Cambiar el CRC y un dato de una InGame
        string crcSelected = string.Empty;
        foreach (string inGameName in kernel.gameData.InGames)
        {
            InGameStaticModel inGame = kernel.gameData.GetInGame(inGameName);
            // Skips an in-game whose name equals the chosen in-app, so the two checks never touch
            // the same entry.
            if (inGameName != inAppSelected)
            {
                crcSelected = inGameName;

                // Provocar que el CRC sea diferente
                kernel.gameData.SetCrc("inGames", "xxxx");

                // Machacar un dato
                inGame.amount = 999999;
                break;
            }
        }

        if (string.IsNullOrEmpty(crcSelected))
            Fail("No se ha podido manipular el crc de una InGame");

        // Hacemos otra petición de login
        CallUserLogin callLogin = Container.Resolve<CallUserLogin>();
        callLogin.Call(
          (CallBase callObject) =>
          {
              // En esta segunda petición el crc de las InGames ha cambiado,
              // vamos a comprobar que la InApp conserva el valor manipulado
              // y que la InGame se machaca con el valor del servidor.
              if (kernel.gameData.GetInApp(inAppSelected).amount1 != 55555)
                  Fail("La InApp se ha machacado pero el CRC no había cambiado");
              // The in-games section must have been replaced with server values, so the forced
              // 999999 must be gone.
              if (kernel.gameData.GetInGame(crcSelected).amount == 999999)
                  Fail("La InGame no se ha machado y habiamos cambiado el CRC para forzarlo");

              Pass();
          },
          (CallBase callObject) =>
          {
              Fail("Fallo al hacer el login");
          });
    }
}
