using System.Collections;
using UnityEngine;
using Zenject;

namespace zaltanix.ui
{
    /// <summary>
    /// A menu on a canvas. Showing it activates it and sends its in animation's events
    /// (OnInAnimationStart, then OnInAnimationFinish once the animation has played) to its
    /// components; hiding it sends the out animation's events and deactivates it at the end.
    /// The menu controller keeps which menu is the main one and which popups are on top.
    /// </summary>
    public class BasicMenu : MonoBehaviour
    {
        /// <summary>How long the in and out animations play.</summary>
        public const float ANIMATION_TIME = 0.25f;

        public Canvas canvas;

        [Inject] protected MenuController _menuController;

        private Coroutine _animation;
        private bool _animateInAtStart;
        private bool _shownFromStart;

        public bool isVisible { get; private set; }

        /// <summary>A menu that wakes up active is shown from the start.</summary>
        protected virtual void Awake()
        {
            _shownFromStart = !isVisible;
            isVisible = true;
        }

        /// <summary>
        /// A popup shown from the start, or a menu made from an active prefab, tells the menu
        /// controller at its first frame, once it is injected; the latter plays its in animation then
        /// too, as shown. A screen that is simply there (a loading screen) is no menu of the controller's.
        /// </summary>
        private void Start()
        {
            if (_shownFromStart && isVisible && (_animateInAtStart || this is PopupMenu))
            {
                _menuController?.OnMenuShown(this);
            }
            if (_animateInAtStart && isVisible)
            {
                Animate("OnInAnimationStart", "OnInAnimationFinish", false);
            }
            _animateInAtStart = false;
        }

        internal void AnimateInAtStart()
        {
            _animateInAtStart = true;
        }

        public virtual void Show()
        {
            if (isVisible)
            {
                return;
            }
            isVisible = true;
            gameObject.SetActive(true);
            _menuController?.OnMenuShown(this);
            Animate("OnInAnimationStart", "OnInAnimationFinish", false);
        }

        public virtual void Hide()
        {
            if (!isVisible)
            {
                return;
            }
            isVisible = false;
            _menuController?.OnMenuHidden(this);
            Animate("OnOutAnimationStart", "OnOutAnimationFinish", true);
        }

        /// <summary>Hides the menu without its out animation.</summary>
        public void HideNow()
        {
            bool wasVisible = isVisible;
            isVisible = false;
            if (_animation != null)
            {
                StopCoroutine(_animation);
                _animation = null;
            }
            if (wasVisible)
            {
                _menuController?.OnMenuHidden(this);
                SendMessage("OnOutAnimationStart", SendMessageOptions.DontRequireReceiver);
                SendMessage("OnOutAnimationFinish", SendMessageOptions.DontRequireReceiver);
            }
            gameObject.SetActive(false);
        }

        public virtual void OnCloseButtonClick()
        {
            Hide();
        }

        public virtual void OnNativeBackButtonClick()
        {
            Hide();
        }

        /// <summary>The menu is on top again: popups above it have closed.</summary>
        public virtual void GetFocus()
        {
        }

        /// <summary>A popup opened above the menu.</summary>
        public virtual void LoseFocus()
        {
        }

        private void Animate(string start, string finish, bool deactivate)
        {
            if (_animation != null)
            {
                StopCoroutine(_animation);
            }
            SendMessage(start, SendMessageOptions.DontRequireReceiver);
            _animation = gameObject.activeInHierarchy ? StartCoroutine(FinishAnimation(finish, deactivate)) : null;
        }

        private IEnumerator FinishAnimation(string finish, bool deactivate)
        {
            yield return new WaitForSeconds(ANIMATION_TIME);
            _animation = null;
            SendMessage(finish, SendMessageOptions.DontRequireReceiver);
            if (deactivate && this != null)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
