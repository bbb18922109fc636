// Stand-in for the SimpleHFSM state machine plug-in (SimpleHFSM): a small hierarchical state machine.
using System;
using System.Collections.Generic;

namespace SimpleHFSM
{
    /// <summary>
    /// A state: enter, update and exit actions, an optional parent state, and transitions by event
    /// name. An event not handled by the current state is offered to its parents in turn.
    /// </summary>
    public class State
    {
        private readonly Dictionary<string, State> transitions = new Dictionary<string, State>();

        public State(string name, State parent = null)
        {
            Name = name;
            Parent = parent;
        }

        public string Name { get; private set; }
        public State Parent { get; private set; }
        public Action OnEnter;
        public Action OnUpdate;
        public Action OnExit;

        public State AddTransition(string eventName, State target)
        {
            transitions[eventName] = target;
            return this;
        }

        internal State Target(string eventName)
        {
            for (State s = this; s != null; s = s.Parent)
            {
                State target;
                if (s.transitions.TryGetValue(eventName, out target)) return target;
            }
            return null;
        }

        internal bool IsWithin(State other)
        {
            for (State s = this; s != null; s = s.Parent)
                if (s == other) return true;
            return false;
        }

        public override string ToString() { return Name; }
    }

    public class StateMachine
    {
        public State Current { get; private set; }

        /// <summary>Enters the first state (and its parents, outermost first).</summary>
        public void Start(State initial)
        {
            Current = null;
            ChangeTo(initial);
        }

        /// <summary>Follows the transition that the current state (or a parent) has for the event; false when none.</summary>
        public bool Trigger(string eventName)
        {
            State target = Current != null ? Current.Target(eventName) : null;
            if (target == null) return false;
            ChangeTo(target);
            return true;
        }

        /// <summary>Runs the update actions of the current state's parents, outermost first, then its own.</summary>
        public void Update()
        {
            var chain = new List<State>();
            for (State s = Current; s != null; s = s.Parent) chain.Insert(0, s);
            foreach (State s in chain) s.OnUpdate?.Invoke();
        }

        public bool IsIn(State state)
        {
            return Current != null && Current.IsWithin(state);
        }

        private void ChangeTo(State target)
        {
            State common = Current;
            while (common != null && !target.IsWithin(common)) common = common.Parent;
            for (State s = Current; s != null && s != common; s = s.Parent) s.OnExit?.Invoke();
            var entering = new List<State>();
            for (State s = target; s != null && s != common; s = s.Parent) entering.Insert(0, s);
            Current = target;
            foreach (State s in entering) s.OnEnter?.Invoke();
        }
    }
}
