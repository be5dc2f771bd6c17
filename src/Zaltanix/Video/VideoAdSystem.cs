using System;
using Zenject;

namespace zaltanix.video
{
    /// <summary>
    /// Rewarded videos from the ad network: ShowVideo's callback gets whether the player watched the
    /// video to the end (and so earned its reward) once the video closes.
    /// </summary>
    public class VideoAdSystem
    {
        private Action<bool> _callback;
        private bool _rewarded;

        [Inject]
        private void OnInject()
        {
            IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => _rewarded = true;
            IronSourceEvents.onRewardedVideoAdClosedEvent += OnVideoClosed;
        }

        public bool IsVideoAvailable()
        {
            return IronSource.Agent.isRewardedVideoAvailable();
        }

        /// <summary>The network loads its videos itself: the callback hears whether one is ready.</summary>
        public void PreloadVideo(Action<bool> callback = null)
        {
            callback?.Invoke(IsVideoAvailable());
        }

        public void ShowVideo(string placement, Action<bool> callback = null)
        {
            if (!IsVideoAvailable())
            {
                callback?.Invoke(false);
                return;
            }
            _callback = callback;
            _rewarded = false;
            IronSource.Agent.showRewardedVideo(placement);
        }

        private void OnVideoClosed()
        {
            Action<bool> callback = _callback;
            _callback = null;
            callback?.Invoke(_rewarded);
        }
    }
}
