// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of custom actions, their variables and
// attributes, and ActionState, with which a program runs actions as one state does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    [Serializable]
    public class FsmString
    {
        public string Value { get; set; } = "";
    }

    [Serializable]
    public class FsmInt
    {
        public int Value { get; set; }
    }

    [Serializable]
    public class FsmFloat
    {
        public float Value { get; set; }
    }

    [Serializable]
    public class FsmVector3
    {
        public Vector3 Value { get; set; }
    }

    public abstract class FsmStateAction
    {
        /// <summary>The GameObject whose state machine runs the action.</summary>
        public GameObject Owner { get; internal set; }

        internal bool Finished { get; set; }

        /// <summary>Sets the action's fields to their defaults (PlayMaker calls it in the editor).</summary>
        public virtual void Reset() { }

        public virtual void OnEnter() { }

        public virtual void OnUpdate() { }

        public virtual void OnExit() { }

        /// <summary>Ends the action: it gets no more OnUpdate, and when all of its state's actions have finished, the state ends.</summary>
        public void Finish() => Finished = true;
    }
}

namespace HutongGames.PlayMaker.Actions
{
    // PlayMaker's own actions: the first commit only imports their namespace.
    internal static class NamespaceMarker { }
}

namespace HutongGames.PlayMaker.StandIn
{
    /// <summary>
    /// Actions run as one state of a state machine on a GameObject (not PlayMaker's class): Run calls
    /// OnEnter on each action in order, then, once a frame, OnUpdate on each action not finished; when
    /// all have finished it calls OnExit on each and then the finished callback (the state's FINISHED
    /// event). Exit ends it early.
    /// </summary>
    public sealed class ActionState
    {
        readonly List<FsmStateAction> _actions;
        Action _finished;
        bool _running;

        public ActionState(GameObject owner, params FsmStateAction[] actions)
        {
            _actions = actions.ToList();
            foreach (FsmStateAction action in _actions) action.Owner = owner;
        }

        public bool IsRunning => _running;

        public void Run(Action finished = null)
        {
            _finished = finished;
            _running = true;
            foreach (FsmStateAction action in _actions)
            {
                action.Finished = false;
                action.OnEnter();
                if (!_running) return;
            }
            if (_actions.All(a => a.Finished)) End(true);
            else Engine.FrameTick += Update;
        }

        public void Exit() => End(false);

        void Update()
        {
            if (_actions.Any(a => a.Owner == null))
            {
                // The owner was destroyed, and its state machine with it.
                _running = false;
                Engine.FrameTick -= Update;
                return;
            }
            foreach (FsmStateAction action in _actions.Where(a => !a.Finished).ToList())
            {
                action.OnUpdate();
                if (!_running) return;
            }
            if (_actions.All(a => a.Finished)) End(true);
        }

        void End(bool finished)
        {
            if (!_running) return;
            _running = false;
            Engine.FrameTick -= Update;
            foreach (FsmStateAction action in _actions) action.OnExit();
            if (finished) _finished?.Invoke();
        }
    }
}
