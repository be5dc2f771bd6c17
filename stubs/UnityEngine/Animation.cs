// Stand-in for Unity's Animator: with no controller nothing moves and no animation event fires; it
// keeps the parameters, unused triggers and the state it was told to play.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Its state is printed through UnityEngine.StandIn.Inspector.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        readonly List<string> _triggers = new List<string>();
        string _state;

        public void SetBool(string name, bool value) => _parameters[name] = value;

        public void SetInteger(string name, int value) => _parameters[name] = value;

        /// <summary>A trigger stays set until a transition uses it; with no controller, none does.</summary>
        public void SetTrigger(string name)
        {
            if (!_triggers.Contains(name)) _triggers.Add(name);
        }

        public void Play(string stateName) => _state = stateName;

        public void Play(string stateName, int layer, float normalizedTime) => _state = stateName;

        internal string Describe()
        {
            IEnumerable<string> parts = _parameters.Select(p => p.Key + "=" + (p.Value is bool b ? (b ? "true" : "false") : p.Value));
            if (_triggers.Count > 0) parts = parts.Append("triggers " + string.Join(",", _triggers));
            if (_state != null) parts = parts.Append("state " + _state);
            return string.Join(" ", parts);
        }
    }
}
