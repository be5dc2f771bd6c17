/*
 * A MonoBehaviour with an empty OnGUI hook, so it draws nothing on any GUI pass.
 */
using Zaltanix.Kernel;
using Zaltanix.Multilang.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zaltanix.Multilang;
using zaltanix.corebase.user;

namespace zaltanix.game.ui
{
    public class GameTemplateMenu : MonoBehaviour
    {
        void OnGUI()
        {

        }
    }
}
