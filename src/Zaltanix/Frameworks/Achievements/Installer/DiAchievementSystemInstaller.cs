using UnityEngine;
using Zaltanix.Frameworks.Achievements.Systems;
using Zenject;

namespace Zaltanix.Frameworks.Achievements.Installer
{
    /// <summary>
    /// Binds the achievement system, and the game's achievements container for the platform the game
    /// runs on: the iOS one on an iPhone, the Android one elsewhere.
    /// </summary>
    public abstract class DiAchievementSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IAchievementSystem>().To<AchievementSystem>().AsSingle();
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                InstalliOSContainer();
            }
            else
            {
                InstallAndroidContainer();
            }
        }

        protected abstract void InstallAndroidContainer();

        protected abstract void InstalliOSContainer();
    }
}
