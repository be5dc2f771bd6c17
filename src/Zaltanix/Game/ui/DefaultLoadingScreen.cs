/*
 * Uses the LoadingScreen base behaviour unchanged and adds no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zaltanix.Kernel;
using zaltanix.corebase;
using Zaltanix.Game.UI;

namespace zaltanix.game.ui
{
	public class DefaultLoadingScreen : LoadingScreen 
	{
    }
}
