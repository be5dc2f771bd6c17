/*
 * Overrides the Android and iOS hooks of the base installer, binding IAchievementsContainer to the
 * airport's container for that platform as a single shared instance.
 */
using Zaltanix.Frameworks.Achievements.Installer;
using Zaltanix.Frameworks.Achievements.Model;

namespace Zaltanix.Airport.Achievements
{
	internal class DiAirportAchievementsInstaller : DiAchievementSystemInstaller
	{
		/// <inheritdoc />
		protected override void InstallAndroidContainer()
		{
			Container.Bind<IAchievementsContainer>().To<AirportAndroidAchievementsContainer>().AsSingle();
		}

		/// <inheritdoc />
		protected override void InstalliOSContainer()
		{
			Container.Bind<IAchievementsContainer>().To<AirportiOSAchievementsContainer>().AsSingle();
		}
	}
}
