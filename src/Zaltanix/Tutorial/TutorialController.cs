using UnityEngine;
using Zenject;
using zaltanix.input;

namespace zaltanix.tutorial
{
    /// <summary>
    /// A tutorial: its progress (under progressId, COMPLETED_PROGRESS_LEVEL once done; a game keeps
    /// it where it likes by overriding GetProgress and SetProgress, else in PlayerPrefs), whether it
    /// runs, and the input module its steps filter. Its steps are the state machine (PlayMakerFSM)
    /// on its GameObject, which Enable starts from its first state; the resumable steps there send
    /// it on to the step the saved progress resumes at. A completed tutorial cannot be enabled again.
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

        /// <summary>Starts the tutorial's steps, unless it runs already or cannot be enabled.</summary>
        public void Enable()
        {
            if (isRunning || !CanBeEnabled())
            {
                return;
            }
            isRunning = true;
            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            fsm.enabled = true;
            fsm.Fsm.Start();
        }

        /// <summary>Stops the tutorial's steps where they are.</summary>
        public void Disable()
        {
            isRunning = false;
            PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
            fsm.Fsm.Stop();
            fsm.enabled = false;
        }
    }
}
