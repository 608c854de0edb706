/*
 * Runs the game entry that ProcedureLoading stored under "entry": OnEnter starts it, and OnLeave
 * calls its Leave and removes the entry. Two paths lead back to ProcedureLogin. A leave-game event
 * sets a flag that OnUpdate handles by clearing the personal, room and user managers and
 * disconnecting both networks. The hall account-offline message disposes those managers,
 * disconnects both networks and changes state at once.
 */
using Hall.Hotfix.Game;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;

namespace Hall.Hotfix
{
    public class ProcedureGame : ProcedureBase
    {
        private bool isLeaveGame;
        IFsm<IProcedureManager> m_procedureOwner;
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            m_procedureOwner = procedureOwner;
            isLeaveGame = false;
            // Subscribed here and removed in OnLeave with the same message id, so the handler only
            // runs while this procedure is active.
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_ACCOUNT_OFFLINE, GameNetIdDef.HallNetId), SCAccountOfflineCallBack, false);
            Main.GameEntry.Event.Subscribe(LeaveGameEventArgs.EventId,OnLeaveGame);
            // The value must implement IGameEntry; ProcedureLoading.CheckResourceModel sets it.
            IGameEntry ie =  procedureOwner.GetData<VarObject>("entry").Value as IGameEntry;
            procedureOwner.GetData("bundle");
            ie.Start(null);
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (isLeaveGame)
            {
                SingleMono<PersonalInfoManager>.Instance.Clear();
                SingleMono<RoomInfoManager>.Instance.Clear();
                SingleMono<UserDataManager>.Instance.Clear();
                HallUNetWorkManager.Instance.DoDisConnect();
                GameUNetWorkManager.Instance.DoDisConnect();
                ChangeState<ProcedureLogin>(procedureOwner);
            }
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            isLeaveGame = false;
            IGameEntry ie = procedureOwner.GetData<VarObject>("entry").Value as IGameEntry;
            ie?.Leave();
            // Removing it makes the next loading step store a fresh entry.
            procedureOwner.RemoveData("entry");
            Main.GameEntry.Event.Unsubscribe(LeaveGameEventArgs.EventId, OnLeaveGame);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_ACCOUNT_OFFLINE, GameNetIdDef.HallNetId), SCAccountOfflineCallBack);
        }

        private void OnLeaveGame(object sender, GameFramework.Event.GameEventArgs e)
        {
            // Only sets a flag; the cleanup and state change run in the next OnUpdate.
            isLeaveGame = true;
        }

        private void SCAccountOfflineCallBack(Main.CSBuffer buffer)
        {
            SingleMono<PersonalInfoManager>.Instance.Dispose();
            SingleMono<RoomInfoManager>.Instance.Dispose();
            SingleMono<UserDataManager>.Instance.Dispose();
            HallUNetWorkManager.Instance.DoDisConnect();
            GameUNetWorkManager.Instance.DoDisConnect();
            ChangeState<ProcedureLogin>(m_procedureOwner);
        }
    }
}
