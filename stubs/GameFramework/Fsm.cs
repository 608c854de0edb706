// Replacement for GameFramework's finite state machines, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        TData GetData<TData>(string name) where TData : Variable;

        Variable GetData(string name);

        void SetData<TData>(string name, TData data) where TData : Variable;

        bool RemoveData(string name);
    }

    public interface IFsmManager
    {
        IFsm<T> CreateFsm<T>(params FsmState<T>[] states) where T : class;

        bool DestroyFsm<T>() where T : class;
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ((Fsm<T>)fsm).ChangeState(typeof(TState));
        }
    }

    internal abstract class FsmBase
    {
        internal abstract void Update(float elapseSeconds, float realElapseSeconds);

        internal abstract void Shutdown();
    }

    internal sealed class Fsm<T> : FsmBase, IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States;
        private readonly Dictionary<string, Variable> m_Datas = new Dictionary<string, Variable>();

        public Fsm(FsmState<T>[] states)
        {
            m_States = states.ToDictionary(state => state.GetType());
        }

        public FsmState<T> CurrentState { get; private set; }

        public TData GetData<TData>(string name) where TData : Variable
        {
            return (TData)GetData(name);
        }

        public Variable GetData(string name)
        {
            m_Datas.TryGetValue(name, out Variable data);
            return data;
        }

        public void SetData<TData>(string name, TData data) where TData : Variable
        {
            m_Datas[name] = data;
        }

        public bool RemoveData(string name)
        {
            return m_Datas.Remove(name);
        }

        /// <summary>
        /// Starting again here just enters the state without leaving the current one;
        /// GameFramework's Fsm throws when it is already running.
        /// </summary>
        public void Start(Type stateType)
        {
            CurrentState = m_States[stateType];
            CurrentState.OnEnter(this);
        }

        // The new state is current before its OnEnter runs, so OnEnter may change state again.
        public void ChangeState(Type stateType)
        {
            CurrentState.OnLeave(this, false);
            Start(stateType);
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds)
        {
            CurrentState?.OnUpdate(this, elapseSeconds, realElapseSeconds);
        }

        internal override void Shutdown()
        {
            FsmState<T> state = CurrentState;
            CurrentState = null;
            state?.OnLeave(this, true);
            m_Datas.Clear();
        }
    }

    internal sealed class FsmManager : GameFrameworkModule, IFsmManager
    {
        private readonly Dictionary<Type, FsmBase> m_Fsms = new Dictionary<Type, FsmBase>();

        /// <summary>
        /// No owner is passed in this stub; GameFramework's CreateFsm takes the owner and an
        /// optional name, so several FSMs may share an owner type.
        /// </summary>
        public IFsm<T> CreateFsm<T>(params FsmState<T>[] states) where T : class
        {
            Fsm<T> fsm = new Fsm<T>(states);
            m_Fsms.Add(typeof(T), fsm);
            return fsm;
        }

        public bool DestroyFsm<T>() where T : class
        {
            if (!m_Fsms.Remove(typeof(T), out FsmBase fsm))
            {
                return false;
            }

            fsm.Shutdown();
            return true;
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds)
        {
            foreach (FsmBase fsm in m_Fsms.Values.ToArray())
            {
                fsm.Update(elapseSeconds, realElapseSeconds);
            }
        }

        internal override void Shutdown()
        {
            foreach (FsmBase fsm in m_Fsms.Values.ToArray())
            {
                fsm.Shutdown();
            }

            m_Fsms.Clear();
        }
    }
}
