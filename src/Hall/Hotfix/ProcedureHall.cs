/*
 * Hall state that reacts only to events. Entering a game stores the game name under "bundle" and
 * switches to ProcedureLoading. A logout event switches to ProcedureLogin. The hall
 * account-offline message disposes the personal, room and user managers, disconnects the hall
 * network and switches to ProcedureLogin. OnLeave destroys the form with serial id hallForm and
 * removes each subscription made in OnEnter.
 */
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace Hall.Hotfix
{
    public class ProcedureHall : ProcedureBase
    {
        int hallForm = -1;
        IFsm<IProcedureManager> m_procedureOwner;

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            // Stored first because every event handler changes state through this owner.
            m_procedureOwner = procedureOwner;
            base.OnEnter(procedureOwner);
            Main.GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            Main.GameEntry.Event.Subscribe(EnterGameEventArgs.EventId, OnEnterGame);
            Main.GameEntry.Event.Subscribe(LoginOutEventArgs.EventId, LoginOut);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_ACCOUNT_OFFLINE, GameNetIdDef.HallNetId), SCAccountOfflineCallBack, false);
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            m_procedureOwner = null;
            // Nothing sets hallForm, so it stays -1. DestroyUIForm returns early when no form has
            // that serial id.
            Main.Hotfix.UIExtension.DestroyUIForm(Main.GameEntry.UI, hallForm);
            base.OnLeave(procedureOwner, isShutdown);
            Main.GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            Main.GameEntry.Event.Unsubscribe(EnterGameEventArgs.EventId, OnEnterGame);
            Main.GameEntry.Event.Unsubscribe(LoginOutEventArgs.EventId, LoginOut);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_ACCOUNT_OFFLINE, GameNetIdDef.HallNetId), SCAccountOfflineCallBack);
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
        }


        private void OnOpenUIFormSuccess(object sender, GameFramework.Event.GameEventArgs e)
        {

        }

        private void OnEnterGame(object sender, GameFramework.Event.GameEventArgs e)
        {
            // GameName is copied as a string so ProcedureLoading can resolve the game entry from
            // it.
            EnterGameEventArgs ee = e as EnterGameEventArgs;
            VarString varString = new VarString();
            varString.Value = ee.GameName.ToString();
            // Same key that ProcedureLoading reads and removes when it leaves.
            m_procedureOwner.SetData<VarString>("bundle", varString);
            ChangeState<ProcedureLoading>(m_procedureOwner);
        }

        private void LoginOut(object sender, GameFramework.Event.GameEventArgs e)
        {
            ChangeState<ProcedureLogin>(m_procedureOwner);
        }

        /// <summary>
        /// Unlike the game procedure's handler, this one disconnects only the hall network.
        /// </summary>
        private void SCAccountOfflineCallBack(Main.CSBuffer buffer)
        {
            SingleMono<PersonalInfoManager>.Instance.Dispose();
            SingleMono<RoomInfoManager>.Instance.Dispose();
            SingleMono<UserDataManager>.Instance.Dispose();
            HallUNetWorkManager.Instance.DoDisConnect();
            ChangeState<ProcedureLogin>(m_procedureOwner);
        }
    }
}
