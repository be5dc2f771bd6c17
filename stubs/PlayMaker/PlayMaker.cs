// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of custom actions, their variables and
// attributes, and the state machine that runs them (Fsm, its states, transitions, events and
// variables) on a GameObject's PlayMakerFSM component.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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

    /// <summary>A variable of a state machine: an action's field holds one, its own or one of the machine's (FsmVariables).</summary>
    [Serializable]
    public abstract class NamedVariable
    {
        public string Name { get; set; } = "";
    }

    [Serializable]
    public abstract class FsmVar<T> : NamedVariable
    {
        public T Value { get; set; }
    }

    [Serializable]
    public class FsmString : FsmVar<string>
    {
        public FsmString() => Value = "";

        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    [Serializable]
    public class FsmInt : FsmVar<int>
    {
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    [Serializable]
    public class FsmFloat : FsmVar<float>
    {
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    [Serializable]
    public class FsmVector3 : FsmVar<Vector3>
    {
        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    /// <summary>A state machine's variables by name: the same variable for every action that names it.</summary>
    public class FsmVariables
    {
        private readonly Dictionary<string, NamedVariable> _variables = new Dictionary<string, NamedVariable>();

        public FsmInt GetFsmInt(string name) => Get<FsmInt>(name);

        public FsmString GetFsmString(string name) => Get<FsmString>(name);

        private T Get<T>(string name) where T : NamedVariable, new()
        {
            if (!_variables.TryGetValue(name, out NamedVariable variable))
            {
                _variables[name] = variable = new T { Name = name };
            }
            return (T)variable;
        }
    }

    public class FsmEvent
    {
        public FsmEvent(string name) => Name = name;

        public string Name { get; }

        /// <summary>Sent when every action of the active state has finished.</summary>
        public static FsmEvent Finished { get; } = new FsmEvent("FINISHED");
    }

    public class FsmTransition
    {
        public FsmEvent FsmEvent;
        public string ToState;
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        public FsmTransition[] Transitions = new FsmTransition[0];
    }

    /// <summary>
    /// A state machine: from its start state, each state runs its actions (OnEnter in order, then
    /// OnUpdate once a frame on those not finished); an event moves it along the active state's
    /// transition of that name, and FINISHED is sent once all of a state's actions have finished. A
    /// state without a transition for FINISHED ends the machine there.
    /// </summary>
    public class Fsm
    {
        public string Name = "FSM";
        public FsmState[] States = new FsmState[0];
        public string StartState;
        public FsmVariables Variables = new FsmVariables();

        /// <summary>The GameObject whose PlayMakerFSM runs the machine.</summary>
        public GameObject GameObject { get; internal set; }

        public FsmState ActiveState { get; private set; }

        public string ActiveStateName => ActiveState?.Name ?? "";

        public bool Finished { get; private set; }

        public void Start()
        {
            Finished = false;
            SetState(StartState ?? States[0].Name);
        }

        public void Stop()
        {
            ExitState();
            Finished = true;
        }

        public void SetState(string name)
        {
            FsmState state = States.FirstOrDefault(s => s.Name == name) ?? throw new ArgumentException(Name + " has no state " + name);
            ExitState();
            Finished = false;
            ActiveState = state;
            foreach (FsmStateAction action in state.Actions)
            {
                action.Fsm = this;
                action.Finished = false;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                action.OnEnter();
                if (ActiveState != state) return;
            }
            CheckFinished();
        }

        public void Event(string eventName)
        {
            FsmTransition transition = ActiveState?.Transitions.FirstOrDefault(t => t.FsmEvent.Name == eventName);
            if (transition != null)
            {
                SetState(transition.ToState);
            }
            else if (eventName == FsmEvent.Finished.Name)
            {
                ExitState();
                Finished = true;
            }
        }

        public void Event(FsmEvent fsmEvent) => Event(fsmEvent.Name);

        /// <summary>A frame of the active state.</summary>
        public void Update()
        {
            FsmState state = ActiveState;
            if (state == null) return;
            foreach (FsmStateAction action in state.Actions.Where(a => !a.Finished).ToList())
            {
                action.OnUpdate();
                if (ActiveState != state) return;
            }
            CheckFinished();
        }

        private void CheckFinished()
        {
            if (ActiveState != null && ActiveState.Actions.All(a => a.Finished)) Event(FsmEvent.Finished);
        }

        private void ExitState()
        {
            FsmState state = ActiveState;
            ActiveState = null;
            if (state == null) return;
            foreach (FsmStateAction action in state.Actions) action.OnExit();
        }
    }

    public abstract class FsmStateAction
    {
        /// <summary>The state machine that runs the action.</summary>
        public Fsm Fsm { get; internal set; }

        /// <summary>The GameObject whose state machine runs the action.</summary>
        public GameObject Owner => Fsm?.GameObject;

        public bool Finished { get; internal set; }

        /// <summary>Sets the action's fields to their defaults (PlayMaker calls it in the editor).</summary>
        public virtual void Reset() { }

        public virtual void OnEnter() { }

        public virtual void OnUpdate() { }

        public virtual void OnExit() { }

        /// <summary>Ends the action: it gets no more OnUpdate, and when all of its state's actions have finished, the state sends FINISHED.</summary>
        public void Finish() => Finished = true;
    }
}

namespace HutongGames.PlayMaker.Actions
{
    // PlayMaker's own actions: the first commit only imports their namespace.
    internal static class NamespaceMarker { }
}

/// <summary>Runs a state machine on its GameObject: it starts at the component's Start, unless started already, and runs a frame of its active state each Update.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    private HutongGames.PlayMaker.Fsm _fsm = new HutongGames.PlayMaker.Fsm();

    public HutongGames.PlayMaker.Fsm Fsm
    {
        get
        {
            _fsm.GameObject = gameObject;
            return _fsm;
        }
        set => _fsm = value;
    }

    public string FsmName => _fsm.Name;

    public string ActiveStateName => _fsm.ActiveStateName;

    private void Start()
    {
        if (Fsm.ActiveState == null && !_fsm.Finished) _fsm.Start();
    }

    private void Update() => Fsm.Update();

    public void SetState(string stateName) => Fsm.SetState(stateName);
}
