/*
 * Plays music and sound effects through the injected AudioSystem and keeps the music and effects
 * on/off choices through PlayerPrefsX. Enable reapplies the stored choices as category volumes,
 * and UpdateSystem starts a random song whenever no music player is playing. The Play methods
 * choose effect names, with dig sounds drawn from shuffle bags so that each plays once per round.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;
using System.Linq;

namespace zaltanix.idlecats {
	public class MusicSystem {

		/// <summary>
		/// PlayerPrefs keys for the on/off flags, read and written through PlayerPrefsX.
		/// </summary>
		public const string KEY_IS_MUSIC_ENABLED = "IsMusicEnabled";
		public const string KEY_IS_SFX_ENABLED = "IsSfxEnabled";

		[Inject]
		private AudioSystem _audioSystem;

		//MUSIC
		private const string START_MUSIC_THEME = "SuperIdleCats_main_theme";
		private const string SONG_1 = "SuperIdleCats_song_1";
		private const string SONG_2 = "SuperIdleCats_song_2";

		//SFX
		public const string openPopup = "ui_menu_open";
		public const string closePopup = "ui_menu_close";
		public const string click = "ui_button_click";
		public const string resourceStart = "ui_win_resource";
		public const string resourceFinish = "ui_count_resource";
		public const string evolutionDiscover = "ui_evolution_discover";
		public const string evolutionAnimation = "ui_evolution_animation";
		public const string evolutionComplete = "ui_evolution_completed_jingle";
		public const string prestigeAnim = "ui_prestige_animation";
		public const string prestigeSum = "ui_prestige_sum";
		public const string arcaneAnim = "ui_arcane_animation";
		public const string blackDronePrize = "ui_coins_quak";

        public const string booster_bolt2 = "booster_x2";
        public const string booster_bolt4 = "booster_x4";
        public const string booster_bolt50 = "booster_x50";
        public const string booster_birds = "booster_birds";
        public const string booster_ultra_cats = "booster_cats";
        public const string booster_time_machine = "booster_time";
        
		private const string DIG_PREFIX = "dig_";
		private const string CAT_DIG_PREFIX = "cat_dig_";
		private const string FAIL_DIG = "ui_dig_fail";
		private const string BLACK_DRONE_PREFIX = "ui_quak_";
		private const string GOLD_DRONE_PREFIX = "ui_gold_quak_";
		const int CAT_DIG_PERCENTAGE = 5;
		const int DIG_SOUNDS_COUNT = 2;
		private List<int> _digSoundIndexes;
		const int CAT_DIG_SOUNDS_COUNT = 7;
		private List<int> _catDigSoundIndexes;

		public static bool isMusicEnabled {
			// With no stored value, both flags read as enabled.
			get { return PlayerPrefsX.GetBool(KEY_IS_MUSIC_ENABLED, true); }
			set { PlayerPrefsX.SetBool(KEY_IS_MUSIC_ENABLED, value); }
		}
		public static bool isSfxEnabled {
			get { return PlayerPrefsX.GetBool(KEY_IS_SFX_ENABLED, true); }
			set { PlayerPrefsX.SetBool(KEY_IS_SFX_ENABLED, value); }
		}

		/// <summary>
		/// Mute and Unmute set the category volume and also write the flag back, so this reapplies
		/// the saved state to AudioSystem.
		/// </summary>
		public void Enable() {
			if(IsMute(AudioSystem.ECategory.Music)){
				Mute(AudioSystem.ECategory.Music);
			}else{
				Unmute(AudioSystem.ECategory.Music);
			}
			if(IsMute(AudioSystem.ECategory.Fx)){
				Mute(AudioSystem.ECategory.Fx);
			}else{
				Unmute(AudioSystem.ECategory.Fx);
			}
		}

		/// <summary>
		/// With no music players the loop finds none playing, so a song starts. The integer
		/// Random.Range excludes its upper bound, so songIndex is 0 or 1, which picks song 1 or
		/// song 2. The main theme is played only by PlayMainTheme.
		/// </summary>
		public void UpdateSystem(float deltaTime) {
			var audioPlayers = _audioSystem.GetAudioPlayers(AudioSystem.ECategory.Music);
			var play = true;
			foreach(var audioPlayer in audioPlayers){
				if(audioPlayer.isPlaying){
					play = false;
					break;
				}
			}
			if(play){
				var songIndex = UnityEngine.Random.Range(0, 2);
				var songName = SONG_1;
				if(songIndex == 1){
					songName = SONG_2;
				}
				_audioSystem.Play(songName, AudioSystem.ECategory.Music, 1, AudioSystem.EPlayMode.OneShot, AudioSystem.EPriority.Low);
			}
		}

		public void PlayMainTheme() {
			_audioSystem.Play(START_MUSIC_THEME, AudioSystem.ECategory.Music, 1, AudioSystem.EPlayMode.OneShot, AudioSystem.EPriority.Low);
		}
		/// <summary>
		/// A back button plays only the forced name, so with none it plays nothing; other buttons
		/// fall back to the click sound.
		/// </summary>
		public void PlayButtonClick(bool _isBackButton = false, string _forcedName = ""){
			var nameSound = string.Empty;
			if(_isBackButton){
				nameSound = _forcedName;
			}else{
				nameSound = string.IsNullOrEmpty(_forcedName) ? click : _forcedName;
			}
			if(string.IsNullOrEmpty(nameSound)){
				return;
			}
			_audioSystem.Play(nameSound , AudioSystem.ECategory.Fx, 1, AudioSystem.EPlayMode.OneShot, AudioSystem.EPriority.Low);
		}
		/// <summary>
		/// An explicit name overrides the default; when both are null or empty, nothing plays.
		/// </summary>
		public void PlayUISound(string _defaultSound, string _nameSound = ""){
			var nameSound = string.IsNullOrEmpty(_nameSound) ? _defaultSound : _nameSound;
			if(string.IsNullOrEmpty(nameSound)){
				return;
			}
			_audioSystem.Play(nameSound , AudioSystem.ECategory.Fx, 1, AudioSystem.EPlayMode.OneShot, AudioSystem.EPriority.Low);
		}



		/// <summary>
		/// Music uses the music flag; every other category uses the effects flag.
		/// </summary>
		public bool IsMute(AudioSystem.ECategory category) {
			switch (category) {
				case AudioSystem.ECategory.Music:
					return !isMusicEnabled;
				default:
					return !isSfxEnabled;
			}
		}

		/// <summary>
		/// Volume goes to 0 and the music or effects flag is cleared, which is stored through
		/// PlayerPrefsX.
		/// </summary>
		public void Mute(AudioSystem.ECategory category) {
			this._audioSystem.SetVolume(category, 0, 1);
			switch (category) {
				case AudioSystem.ECategory.Music:
					isMusicEnabled = false;
					break;
				default:
					isSfxEnabled = false;
					break;
			}
		}
		public void Unmute(AudioSystem.ECategory category) {
			this._audioSystem.SetVolume(category, 1, 1);
			switch (category) {
				case AudioSystem.ECategory.Music:
					isMusicEnabled = true;
					break;
				default:
					isSfxEnabled = true;
					break;
			}
		}
		public void PlayCropFail(){
			this.PlayUISound(FAIL_DIG, string.Empty);
		}
		/// <summary>
		/// seed runs from 0 to 99, so values 0 to 4, five percent of taps, play a cat dig sound.
		/// </summary>
		public void PlayCropTap(){
			var seed = UnityEngine.Random.Range(0, 100);
			if(seed < CAT_DIG_PERCENTAGE){
				PlayRandomCatDigSound();
			}else{
				PlayRandomDigSound();
			}
		}
		/// <summary>
		/// Draws without replacement: the index list is refilled only once it is empty, so both dig
		/// sounds play before either repeats. Id 0 plays dig_1 and id 1 plays dig_2.
		/// </summary>
		private void PlayRandomDigSound(){
			if(this._digSoundIndexes == null){ 
				this._digSoundIndexes = new List<int>(DIG_SOUNDS_COUNT); 
			}
			if(_digSoundIndexes.Count < 1){
				for(var i = 0; i < DIG_SOUNDS_COUNT; i++){
					_digSoundIndexes.Add(i);
				}
			}

			var index = UnityEngine.Random.Range(0, _digSoundIndexes.Count);
			var id = _digSoundIndexes[index];
			_digSoundIndexes.RemoveAt(index);
			var name = DIG_PREFIX + (id + 1);
			this.PlayUISound(name, string.Empty);
		}
		/// <summary>
		/// Same bag scheme over 7 sounds, cat_dig_1 to cat_dig_7.
		/// </summary>
		private void PlayRandomCatDigSound(){
			if(this._catDigSoundIndexes == null){ 
				this._catDigSoundIndexes = new List<int>(CAT_DIG_SOUNDS_COUNT); 
			}
			if(_catDigSoundIndexes.Count < 1){
				for(var i = 0; i < CAT_DIG_SOUNDS_COUNT; i++){
					_catDigSoundIndexes.Add(i);
				}
			}
			var index = UnityEngine.Random.Range(0, _catDigSoundIndexes.Count);
			var id = _catDigSoundIndexes[index];
			_catDigSoundIndexes.RemoveAt(index);
			var name = CAT_DIG_PREFIX + (id + 1);
			this.PlayUISound(name, string.Empty);
		}
		/// <summary>
		/// A drone type other than BLACK or GOLD leaves the name empty, and PlayUISound then plays
		/// nothing.
		/// </summary>
		public void PlayDroneTap(DroneController.eType droneType){
			var soundPrefix = string.Empty;
			switch(droneType){
				case DroneController.eType.BLACK:
					soundPrefix = BLACK_DRONE_PREFIX;
					soundPrefix += UnityEngine.Random.Range(1, 5); //From 1 to 4
					break;
				case DroneController.eType.GOLD:
					soundPrefix = GOLD_DRONE_PREFIX;
					soundPrefix += UnityEngine.Random.Range(1, 4); //From 1 to 3
					break;
			}
			PlayUISound(soundPrefix, string.Empty);
		}
	}
}
