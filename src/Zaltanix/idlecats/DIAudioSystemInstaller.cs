/*
 * Binds the inspector-set AudioSystem instance in Zenject so that injected fields, such as the one
 * in MusicSystem, receive it.
 */
using Zaltanix.Core.Game.Audio;
using Zenject;

namespace zaltanix.idlecats {
	public class DIAudioSystemInstaller : MonoInstaller {
		public AudioSystem audioSystem;
		public override void InstallBindings() {
			this.Container.Bind<AudioSystem>().FromInstance(this.audioSystem).AsCached();
		}
	}
}
