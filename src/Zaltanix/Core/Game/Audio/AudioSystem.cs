/*
 * Plays named clips on pools of AudioSources, one pool per category, created as child objects the
 * first time a category is used. Play finds the clip, asks FreePlayer for a player, and sets its
 * loop, priority and volume. The volume heard is the call's volume times the category volume.
 * SetVolume stores the category volume and fades every player in that category to its new product
 * with a DOTween fade, and Play kills any such fade before it changes a player's volume. The
 * per-player dictionaries keep the last play's volume and priority, which later volume changes and
 * player takeovers use.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Core.Game.Audio
{
    /// <summary>
    /// Plays the game's clips (found by name among its clips) on a few players a category, each
    /// category with its own volume. When every player of the category is busy, a high priority
    /// sound takes the player that has played longest (a low priority one first), and a low
    /// priority sound is not played.
    /// </summary>
    public class AudioSystem : MonoBehaviour
    {
        public enum ECategory
        {
            Music,
            Fx,
        }

        public enum EPlayMode
        {
            OneShot,
            Loop,
        }

        public enum EPriority
        {
            Low,
            High,
        }

        [SerializeField] private AudioClip[] _clips = new AudioClip[0];
        [SerializeField] private int _musicPlayers = 1;
        [SerializeField] private int _fxPlayers = 4;

        private readonly Dictionary<ECategory, List<AudioSource>> _players = new Dictionary<ECategory, List<AudioSource>>();
        private readonly Dictionary<ECategory, float> _volumes = new Dictionary<ECategory, float>();
        private readonly Dictionary<AudioSource, float> _playVolumes = new Dictionary<AudioSource, float>();
        private readonly Dictionary<AudioSource, EPriority> _priorities = new Dictionary<AudioSource, EPriority>();
        private readonly Dictionary<AudioSource, DG.Tweening.Tween> _fades = new Dictionary<AudioSource, DG.Tweening.Tween>();

        public void Play(string id)
        {
            Play(id, ECategory.Fx, 1f, EPlayMode.OneShot, EPriority.Low);
        }

        public void Play(string id, EPriority priority)
        {
            Play(id, ECategory.Fx, 1f, EPlayMode.OneShot, priority);
        }

        public void Play(string id, ECategory category, float volume, EPlayMode mode, EPriority priority)
        {
            // The first clip whose name equals id wins; null entries in _clips are skipped.
            AudioClip clip = _clips.FirstOrDefault(c => c != null && c.name == id);
            if (clip == null)
            {
                Debug.LogWarning("AudioSystem: there is no clip " + id);
                return;
            }
            AudioSource player = FreePlayer(category, priority);
            if (player == null)
            {
                Debug.Log("AudioSystem: every " + category + " player is busy; " + id + " is not played");
                return;
            }
            // When a busy player is taken, stopping it ends the old sound, and killing its fade
            // keeps an unfinished fade from overwriting the volume set below.
            player.Stop();
            StopFade(player);
            player.clip = clip;
            player.loop = mode == EPlayMode.Loop;
            _playVolumes[player] = volume;
            _priorities[player] = priority;
            // Example: volume 0.5 in a category set to 0.8 gives 0.4; a category that was never
            // set counts as 1.
            player.volume = volume * Volume(category);
            player.Play();
        }

        public List<AudioSource> GetAudioPlayers(ECategory category)
        {
            // Returns a copy, so callers can change the list without changing the pool; the
            // AudioSources in it are the live ones.
            return new List<AudioSource>(Players(category));
        }

        /// <summary>Sets the category's volume, fading its players to it over the given seconds.</summary>
        public void SetVolume(ECategory category, float volume, float time)
        {
            _volumes[category] = volume;
            foreach (AudioSource player in Players(category))
            {
                // A player that has never played has no play volume, so it goes to the category
                // volume itself.
                float target = _playVolumes.TryGetValue(player, out float playVolume) ? playVolume * volume : volume;
                StopFade(player);
                if (time > 0f)
                {
                    _fades[player] = player.DOFade(target, time);
                }
                else
                {
                    player.volume = target;
                }
            }
        }

        private void StopFade(AudioSource player)
        {
            if (_fades.TryGetValue(player, out DG.Tweening.Tween fade))
            {
                fade.Kill();
                _fades.Remove(player);
            }
        }

        private float Volume(ECategory category) => _volumes.TryGetValue(category, out float volume) ? volume : 1f;

        private AudioSource FreePlayer(ECategory category, EPriority priority)
        {
            List<AudioSource> players = Players(category);
            AudioSource free = players.FirstOrDefault(player => !player.isPlaying);
            // Low priority gets null when every player is busy. High priority takes a busy player
            // below, and with an empty pool First throws.
            if (free != null || priority == EPriority.Low)
            {
                return free;
            }
            // Low sorts before High, then the furthest playback time comes first. Example: Low at
            // 2s, High at 5s and Low at 3.5s gives the Low at 3.5s.
            return players.OrderBy(player => _priorities.TryGetValue(player, out EPriority playing) ? playing : EPriority.Low)
                .ThenByDescending(player => player.time).First();
        }

        private List<AudioSource> Players(ECategory category)
        {
            if (!_players.TryGetValue(category, out List<AudioSource> players))
            {
                players = new List<AudioSource>();
                // The counts are read only on first use, so changing _musicPlayers or _fxPlayers
                // later does not resize an existing pool.
                int count = category == ECategory.Music ? _musicPlayers : _fxPlayers;
                for (int i = 0; i < count; i++)
                {
                    GameObject player = new GameObject(category + " " + i);
                    player.transform.SetParent(transform);
                    players.Add(player.AddComponent<AudioSource>());
                }
                _players[category] = players;
            }
            return players;
        }
    }
}
