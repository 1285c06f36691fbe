// Stand-in for MonsterLove's StateMachine (MonsterLove.StateMachine): enum states bound to the owner's <State>_Enter/_Update/... methods by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public enum StateTransition { Safe, Overwrite }

    internal interface IStateMachine
    {
        void Call(int which); // 0 Update, 1 FixedUpdate
    }

    public class StateMachine<T> : IStateMachine where T : struct, IConvertible, IComparable
    {
        sealed class StateMethods
        {
            public Action enter, exit;
            public Func<IEnumerator> enterRoutine, exitRoutine;
            public readonly Action[] frame = new Action[2];
        }

        readonly MonoBehaviour owner;
        readonly StateMachineRunner runner;
        readonly Dictionary<T, StateMethods> states = new Dictionary<T, StateMethods>();
        StateMethods current;
        T state;
        bool inTransition, hasQueued;
        T queued;
        Coroutine transition;
        int generation; // bumped by every change that runs, so an overwritten transition stops touching the machine

        public T State => state;

        StateMachine(MonoBehaviour owner)
        {
            this.owner = owner;
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                var m = new StateMethods();
                string name = value.ToString();
                Bind(name + "_Enter", out m.enter, out m.enterRoutine);
                Bind(name + "_Exit", out m.exit, out m.exitRoutine);
                // Only _Enter, _Exit, _Update and _FixedUpdate are bound here, so a state's
                // _LateUpdate never runs, unlike MonsterLove, which calls it.
                Bind(name + "_Update", out m.frame[0], out _);
                Bind(name + "_FixedUpdate", out m.frame[1], out _);
                states[value] = m;
            }
            runner = owner.GetComponent<StateMachineRunner>() ?? owner.gameObject.AddComponent<StateMachineRunner>();
            runner.machines.Add(this);
        }

        public static StateMachine<T> Initialize(MonoBehaviour owner) => new StateMachine<T>(owner);

        void Bind(string name, out Action action, out Func<IEnumerator> routine)
        {
            action = null; routine = null;
            for (var t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi == null) continue;
                if (mi.ReturnType == typeof(IEnumerator)) routine = (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), owner, mi);
                else if (mi.ReturnType == typeof(void)) action = (Action)Delegate.CreateDelegate(typeof(Action), owner, mi);
                return;
            }
        }

        public void ChangeState(T newState) => ChangeState(newState, StateTransition.Safe);

        // Safe: during a transition (a running IEnumerator Enter/Exit) the change waits until it ends; the last
        // one asked for wins. Overwrite: the running transition is stopped and the change happens at once.
        public void ChangeState(T newState, StateTransition transitionType)
        {
            if (!states.TryGetValue(newState, out var next)) throw new ArgumentException("Unknown state " + newState);
            if (current == next) { hasQueued = false; return; } // already there (or entering it): nothing to do
            if (inTransition && transitionType == StateTransition.Safe) { hasQueued = true; queued = newState; return; }
            hasQueued = false;
            if (inTransition)
            {
                if (transition != null) runner.StopCoroutine(transition);
                transition = null;
                inTransition = false;
            }
            int gen = ++generation;
            var previous = current;
            if ((previous != null && previous.exitRoutine != null) || next.enterRoutine != null)
            {
                inTransition = true;
                var c = runner.StartCoroutine(Transition(previous, newState, next, gen));
                if (generation == gen && inTransition) transition = c;
                if (c == null && generation == gen) { inTransition = false; current = next; state = newState; } // inactive owner: no coroutine
                return;
            }
            previous?.exit?.Invoke();
            if (generation != gen) return;
            current = next;
            state = newState;
            next.enter?.Invoke();
        }

        IEnumerator Transition(StateMethods previous, T newState, StateMethods next, int gen)
        {
            if (previous != null)
            {
                if (previous.exitRoutine != null) yield return previous.exitRoutine();
                else previous.exit?.Invoke();
            }
            if (generation != gen) yield break;
            current = next;
            state = newState;
            if (next.enterRoutine != null) yield return next.enterRoutine();
            else next.enter?.Invoke();
            if (generation != gen) yield break;
            inTransition = false;
            transition = null;
            if (hasQueued) { hasQueued = false; ChangeState(queued); }
        }

        void IStateMachine.Call(int which)
        {
            if (inTransition || current == null || owner == null || !owner.enabled) return;
            current.frame[which]?.Invoke();
        }
    }

    // Added to the owner's GameObject by Initialize; drives the states' _Update/_FixedUpdate.
    internal sealed class StateMachineRunner : MonoBehaviour
    {
        [NonSerialized] internal readonly List<IStateMachine> machines = new List<IStateMachine>();

        void FixedUpdate() => Run(1);
        void Update() => Run(0);

        void Run(int which)
        {
            foreach (var machine in machines.ToArray())
            {
                try { machine.Call(which); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
