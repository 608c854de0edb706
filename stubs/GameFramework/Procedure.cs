// Replacement for GameFramework's procedure module, written from its callers.
using GameFramework.Fsm;

namespace GameFramework.Procedure
{
    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }

    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }

        void Initialize(IFsmManager fsmManager, params ProcedureBase[] procedures);

        void StartProcedure<T>() where T : ProcedureBase;
    }

    internal sealed class ProcedureManager : GameFrameworkModule, IProcedureManager
    {
        private Fsm<IProcedureManager> m_ProcedureFsm;

        public ProcedureBase CurrentProcedure
        {
            // Gives null before Initialize in this stub; GameFramework's throws until the
            // procedures are initialized.
            get { return (ProcedureBase)m_ProcedureFsm?.CurrentState; }
        }

        public void Initialize(IFsmManager fsmManager, params ProcedureBase[] procedures)
        {
            m_ProcedureFsm = (Fsm<IProcedureManager>)fsmManager.CreateFsm<IProcedureManager>(procedures);
        }

        public void StartProcedure<T>() where T : ProcedureBase
        {
            m_ProcedureFsm.Start(typeof(T));
        }
    }
}
