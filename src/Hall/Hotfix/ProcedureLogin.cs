/*
 * Login screen state. OnEnter closes all loaded forms, opens the login form, fires the dispose
 * event for the update-resource form and subscribes to login-success and enter-game events. Login
 * success sets a flag that OnUpdate turns into a switch to ProcedureHall. An enter-game event
 * stores the game name under "bundle" and switches to ProcedureLoading at once. OnLeave closes the
 * login form by its serial id and removes the subscriptions.
 */
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace Hall.Hotfix
{
    public class ProcedureLogin : ProcedureBase
    {
        int LoginForm = -1;
        IFsm<IProcedureManager> m_procedureOwner;
        bool isLoginSuccess;

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            isLoginSuccess = false;
            m_procedureOwner = procedureOwner;
            // Clearing every form first means the login form opens alone, whichever state came
            // before.
            Main.GameEntry.UI.CloseAllLoadedUIForms();
            
            // The serial id returned here is the one OnLeave closes.
            LoginForm = Main.GameEntry.UI.OpenUIForm(UIViewNameDef.Login, "Default");
            Main.GameEntry.Event.Fire(null, GameFramework.ReferencePool.Acquire<Main.UpdateResourseFormDisposeEvent>());
            Main.GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            Main.GameEntry.Event.Subscribe(LoginSuccessEventArgs.EventId, OnLoginSuccess);
            Main.GameEntry.Event.Subscribe(EnterGameEventArgs.EventId, OnEnterGame);
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (isLoginSuccess)
            {
                ChangeState<ProcedureHall>(procedureOwner);
            }
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            Main.GameEntry.UI.CloseUIForm(LoginForm);
            Main.GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            Main.GameEntry.Event.Unsubscribe(LoginSuccessEventArgs.EventId, OnLoginSuccess);
            Main.GameEntry.Event.Unsubscribe(EnterGameEventArgs.EventId, OnEnterGame);
            base.OnLeave(procedureOwner, isShutdown);
        }

        private void OnEnterGame(object sender, GameFramework.Event.GameEventArgs e)
        {
            EnterGameEventArgs ee = e as EnterGameEventArgs;
            VarString varString = new VarString();
            varString.Value = ee.GameName.ToString();
            // ProcedureLoading reads this key to find the game entry.
            m_procedureOwner.SetData<VarString>("bundle", varString);
            ChangeState<ProcedureLoading>(m_procedureOwner);

        }

        private void OnOpenUIFormSuccess(object sender, GameFramework.Event.GameEventArgs e)
        {

        }

        private void OnLoginSuccess(object sender, GameFramework.Event.GameEventArgs e)
        {
            isLoginSuccess = true;
        }
    }
}
