// Stand-in for Unity's Animator and the animator controller asset it plays: a controller's states
// play their clips on game time, fire the clips' animation events at the methods of the animator's
// object, and move on by their transitions (at the clip's end, or at once, on an int parameter and a
// trigger). With no controller nothing moves; it keeps the parameters, triggers and state it is told.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>Its state is printed through UnityEngine.StandIn.Inspector.</summary>
    public class Animator : Behaviour
    {
        static readonly List<Animator> All = new List<Animator>();

        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        readonly List<string> _triggers = new List<string>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        string _state;
        AnimatorState _current;
        float _time;

        static Animator()
        {
            Engine.FrameTick += () =>
            {
                All.RemoveAll(a => a.isDestroyed);
                foreach (Animator a in All.ToList())
                    if (a.m_Controller != null && a.isActiveAndEnabled && a._born < Time.frameCount) a.Tick(Time.deltaTime);
            };
            Engine.Resetting += All.Clear;
        }

        // An animator runs from the frame after it is made, once the Start of the objects made with it has run.
        readonly int _born = Time.frameCount;

        public Animator() => All.Add(this);

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                _current = null;
            }
        }

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public void SetInteger(string name, int value) => _parameters[name] = value;

        /// <summary>A trigger stays set until a transition uses it.</summary>
        public void SetTrigger(string name)
        {
            if (!_triggers.Contains(name)) _triggers.Add(name);
        }

        public void Play(string stateName) => Play(stateName, 0, 0f);

        /// <summary>Jumps to a state at a point of its clip (0 to 1); the clip's events before that point do not fire.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimatorState state = m_Controller?.states.FirstOrDefault(s => s.name == stateName);
            if (m_Controller != null && state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
                return;
            }
            _state = stateName;
            _current = state;
            _time = normalizedTime * (state?.motion?.length ?? 0f);
        }

        /// <summary>A frame of the controller: the first transition that holds, else the clip moves on and its events fire.</summary>
        void Tick(float deltaTime)
        {
            if (_current == null) Play(m_Controller.states[0].name);
            AnimatorState state = _current;
            float length = state.motion?.length ?? 0f;
            foreach (AnimatorStateTransition transition in state.transitions)
                if ((!transition.hasExitTime || _time >= length) && Holds(transition))
                {
                    if (transition.trigger != null) _triggers.Remove(transition.trigger);
                    Play(transition.destination);
                    return;
                }
            if (_time >= length)
            {
                _time = 0f;
                if (length <= 0f) return;
            }
            float from = _time;
            _time = Mathf.Min(_time + deltaTime, length);
            foreach (AnimationEvent e in state.motion.events.Where(e => e.time >= from && (e.time < _time || _time >= length)))
            {
                foreach (MonoBehaviour receiver in GetComponents<MonoBehaviour>()) Engine.Send(receiver, e.functionName);
                if (_current != state) return;
            }
        }

        bool Holds(AnimatorStateTransition transition) =>
            (transition.trigger == null || _triggers.Contains(transition.trigger))
            && (transition.parameter == null || (_parameters.TryGetValue(transition.parameter, out object value) && value is int i && i == transition.threshold));

        internal string Describe()
        {
            IEnumerable<string> parts = _parameters.Select(p => p.Key + "=" + (p.Value is bool b ? (b ? "true" : "false") : p.Value));
            if (_triggers.Count > 0) parts = parts.Append("triggers " + string.Join(",", _triggers));
            if (_state != null) parts = parts.Append("state " + _state);
            return string.Join(" ", parts);
        }
    }

    /// <summary>An animator's states (the editor's AnimatorController asset); the first is the default.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    /// <summary>A state: the clip it plays and the transitions out of it, tried in order.</summary>
    public class AnimatorState
    {
        public string name;
        public AnimationClip motion;
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
    }

    /// <summary>A transition to a state: at the clip's end if hasExitTime, else at any frame; only while its trigger is set (it uses it up) and its int parameter equals threshold.</summary>
    public class AnimatorStateTransition
    {
        public string destination;
        public bool hasExitTime;
        public string trigger;
        public string parameter;
        public int threshold;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }
}
