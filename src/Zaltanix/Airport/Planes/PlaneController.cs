/*
 * Drives one plane's loop from its animator. PlaneAnimatorBinder events trigger passenger drop and
 * boarding through AirportSystem.Passengers, take-off and landing sounds, and, after take-off, a
 * random wait before the Land trigger. Initialize must run before Start, because Start subscribes
 * through the AnimatorBinder that Initialize looks up. AssociateWith sets the landing area used
 * for passenger moves. Engine sound tweens move the child AudioSource between travel and idle
 * volume and distance.
 */
using Zaltanix.Airport.LandingAreas;
using Zaltanix.Airport.Passengers;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Airport.Planes {
    public class PlaneController : MonoBehaviour {
        private AudioSource _audioSource;
        /// <summary>
        /// Holds the current travel wait so OnDestroy can kill it.
        /// </summary>
        private Sequence _travelTween;

        /// <summary>
        /// Bounds in seconds for the random flight time drawn after take-off.
        /// </summary>
        [SerializeField, Header("Parameters")] 
        [Range(1f, 60f)]
        private float _minTravelDuration = 1f;
        [Range(1f, 60f)]
        [SerializeField]
        private float _maxTravelDuration = 10f;
        
        /// <summary>
        /// Travel values apply while the engine is powered up and idle values after landing; the
        /// distances are the AudioSource min and max distances.
        /// </summary>
        [SerializeField, Header("Sound")]
        [Range(0f, 1f)]
        private float _travelVolume = 1f;
        [SerializeField]
        private float _travelMinDistance = 10f;
        [SerializeField]
        private float _travelMaxDistance = 500f;
        [Range(0f, 1f)]
        [SerializeField]
        private float _idleVolume = 0.25f;
        [SerializeField]
        private float _idleMinDistance = 1f;
        [SerializeField]
        private float _idleMaxDistance = 50f;

        [Inject]
        protected AirportSystem AirportSystem { get; private set; }

        public LandingAreaController LandingArea { get; private set; }
        [HideInInspector]
        public int Level;
        public bool IsSubscribedToEvents { get; private set; } = false;

        /// <summary>
        /// Removes any earlier listeners first, so a second call leaves each handler registered
        /// once instead of twice.
        /// </summary>
        public void SubscribeToEvents() {
            if (IsSubscribedToEvents) {
                UnSubscribeToEvents();
            }

            AnimatorBinder.OnBoardPassengers.AddListener(OnBoardPassengersToPlane);
            AnimatorBinder.OnDropPassengers.AddListener(OnDropPassengersFromPlane);

            AnimatorBinder.OnTakeOffStarted.AddListener(OnTakeOffStarted);
            AnimatorBinder.OnTakeOffFinished.AddListener(OnTakeOffFinished);

            AnimatorBinder.OnLandingStarted.AddListener(OnLandingStarted);
            AnimatorBinder.OnLandingFinished.AddListener(OnLandingFinished);
            
            IsSubscribedToEvents = true;
        }

        /// <summary>
        /// Returns early unless subscribed, so calling it twice or before SubscribeToEvents removes
        /// nothing.
        /// </summary>
        public void UnSubscribeToEvents() {
            if (!IsSubscribedToEvents) {
                return;
            }
            
            AnimatorBinder.OnBoardPassengers.RemoveListener(OnBoardPassengersToPlane);
            AnimatorBinder.OnDropPassengers.RemoveListener(OnDropPassengersFromPlane);
            
            AnimatorBinder.OnTakeOffStarted.RemoveListener(OnTakeOffStarted);
            AnimatorBinder.OnTakeOffFinished.RemoveListener(OnTakeOffFinished);
            
            AnimatorBinder.OnLandingStarted.RemoveListener(OnLandingStarted);
            AnimatorBinder.OnLandingFinished.RemoveListener(OnLandingFinished);
            
            IsSubscribedToEvents = false;
        }
        
        protected PlaneAnimatorBinder AnimatorBinder { get; private set; }
        protected Animator Animator { get; private set; }


        protected void Start()
        {
            SubscribeToEvents();
            // The AudioSource is found after subscribing; the engine tweens skip their work while
            // it is null.
            _audioSource = GetComponentInChildren<AudioSource>();
        }

        private void OnDestroy() {
            UnSubscribeToEvents();
            // A pending travel interval would trigger Land on the destroyed animator.
            _travelTween?.Kill();
        }


        public void Initialize() {
            Animator = GetComponentInChildren<Animator>();
            AnimatorBinder = GetComponentInChildren<PlaneAnimatorBinder>();
        }

        public void AssociateWith(LandingAreaController landingArea) {
            LandingArea = landingArea;
        }

        /// <summary>
        /// Starts the Fly state on layer 0 at a random normalized time between 0 and 1, so planes
        /// do not fly in step.
        /// </summary>
        public void RandomizeAnimation() {
            var randomTime = UnityEngine.Random.Range(0f, 1f);
            Animator.Play("Fly", 0, randomTime);
        }

        private void  OnDropPassengersFromPlane() {
            AirportSystem.Passengers.SendPassengersFromPlaneToLandingArea(this, LandingArea);
        }

        private void OnBoardPassengersToPlane() {
            AirportSystem.Passengers.SendPassengersFromLandingAreaToPlane(this, LandingArea);
        }

        private void OnTakeOffStarted() {
            PowerUpEngine();
        }
        
        private void OnTakeOffFinished() {
            // Picks a flight time between the two bounds, e.g. with bounds 1 and 10 the plane
            // might stay away 6.3 seconds before the Land trigger is set.
            var tweenDuration = UnityEngine.Random.Range(_minTravelDuration, _maxTravelDuration);
            var tween = _travelTween = DOTween.Sequence();
            tween.AppendInterval(tweenDuration);
            tween.AppendCallback(() => {
                Animator.SetTrigger("Land");
            });
            tween.Play();
        }
        
        private void OnLandingStarted() {
            // Landing ramps the engine up over 4 seconds and, once finished, down to idle over 3
            // seconds.
            PowerUpEngine(4f);
        }

        private void OnLandingFinished() {
            PowerDownEngine(3f);
        }

        /// <summary>
        /// Fades the volume and tweens the AudioSource min and max distances toward the travel
        /// settings over transition seconds, one second by default.
        /// </summary>
        private void PowerUpEngine(float transition = 1f) {
            if (_audioSource == null) {
                return;
            }
            
            _audioSource.DOFade(_travelVolume, transition);

            DOTween.To(() => _audioSource.minDistance, (x) => { _audioSource.minDistance = x; }, _travelMinDistance,
                transition);
            DOTween.To(() => _audioSource.maxDistance, (x) => { _audioSource.maxDistance = x; }, _travelMaxDistance,
                transition);
        }

        /// <summary>
        /// Mirror of PowerUpEngine toward the idle settings, used after landing.
        /// </summary>
        private void PowerDownEngine(float transition = 1f) {
            if (_audioSource == null) {
                return;
            }
            
            _audioSource.DOFade(_idleVolume, transition);
            
            DOTween.To(() => _audioSource.minDistance, (x) => { _audioSource.minDistance = x; }, _idleMinDistance,
                transition);
            DOTween.To(() => _audioSource.maxDistance, (x) => { _audioSource.maxDistance = x; }, _idleMaxDistance,
                transition);
        }
    }
}
