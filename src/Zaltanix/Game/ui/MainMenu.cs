/*
 * Main menu screen whose video ads button plays a video ad for the "MAIN_MENU" placement.
 * Initialize resolves VideoAdSystem from the scene container only once and must run before that
 * button is used.
 */
using Zaltanix.Kernel;
using Zaltanix.Multilang.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zaltanix.Multilang;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Frameworks.MVC;
using zaltanix.video;
using Zenject;

namespace zaltanix.game.ui
{
    public class MainMenu : BasicMenu
    {
        private DiContainer _container;
        private VideoAdSystem _videoAdSystem;

        public void Initialize()
        {
            if (_container == null)
            {
                _container = FindObjectOfType<SceneContext>().Container;
                _videoAdSystem = _container.Resolve<VideoAdSystem>();
            }
        }

        public void OnVideoAdsButtonClick()
        {
            _videoAdSystem.ShowVideo("MAIN_MENU");
        }

        public void OnSalesButtonClicked()
        {
        }
    }
}
