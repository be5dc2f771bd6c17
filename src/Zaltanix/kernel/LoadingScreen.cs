using Zenject;
using zaltanix.kernel;
using zaltanix.ui;

namespace Zaltanix.Kernel
{
    /// <summary>
    /// The menu shown while the kernel loads scenes: its progress from 0 to 1, shown by the
    /// screen's own RefreshProgressUI. The kernel hides it once the scenes it entered are in.
    /// </summary>
    public class LoadingScreen : BasicMenu
    {
        [Inject] protected zaltanix.kernel.Kernel _kernel;

        public float progress { get; private set; }

        public virtual void OnInAnimationStart()
        {
            SetProgress(0f);
        }

        public void SetProgress(float value)
        {
            progress = value;
            RefreshProgressUI();
        }

        protected virtual void RefreshProgressUI()
        {
        }
    }
}
