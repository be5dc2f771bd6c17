using UnityEngine;
using Zenject;
using zaltanix.input;

namespace zaltanix.tutorial
{
    /// <summary>
    /// A tutorial: its progress (under progressId, COMPLETED_PROGRESS_LEVEL once done; a game keeps
    /// it where it likes by overriding GetProgress and SetProgress, else in PlayerPrefs), whether it
    /// runs, and the input module its steps filter. A completed tutorial cannot be enabled again.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        public const int COMPLETED_PROGRESS_LEVEL = 1000;

        public string tutorialId;
        public string progressId;

        [Inject] public FilteredInputModule inputModule { get; private set; }

        public bool isRunning { get; protected set; }

        public virtual int GetProgress()
        {
            return PlayerPrefs.GetInt("Tutorial" + progressId, 0);
        }

        /// <summary>Stores the progress; returns whether it was written.</summary>
        public virtual bool SetProgress(int progressLevel)
        {
            PlayerPrefs.SetInt("Tutorial" + progressId, progressLevel);
            return true;
        }

        public bool CanBeEnabled()
        {
            return GetProgress() != COMPLETED_PROGRESS_LEVEL;
        }
    }
}
