/*
 * Base model for the room protocol on the game connection. Init subscribes handlers once, guarded
 * by m_IsInit, and Dispose clears the flag and unsubscribes. The flow runs SendMsgLoginRoom, then
 * a login-finish reply triggers an auto-sit request, and a zero auto-sit result asks for the table
 * data. A login error, a non-zero sit result or a room-offline message fires LeaveGameEventArgs
 * instead. Scene and table-player handlers are empty hooks for subclasses.
 */
using Main;
using UnityEngine;

namespace Hall.Hotfix.Game
{
    public abstract class GameModel : IGameModel
    {
        public int RoomIndex;
        /// <summary>
        /// Set by Init and cleared by Dispose; a second Init before Dispose returns at once, so
        /// handlers are not subscribed twice.
        /// </summary>
        public bool m_IsInit = false;
        
        public virtual void Init()
        {
            if(m_IsInit) return;
            m_IsInit = true;
            AddMsgEvent();
        }

        public virtual void Dispose()
        {
            m_IsInit = false;
            RemoveMsgEvent();
        }

        /// <summary>
        /// Each pairing of message id and handler here must match one in RemoveMsgEvent, or a
        /// disposed model keeps receiving messages; overrides that add handlers need matching
        /// removals.
        /// </summary>
        public virtual void AddMsgEvent()
        {
            // Event ids are built from main id, sub id and GameNetIdDef.GameNetId; the same three
            // values must be used when unsubscribing.
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GR_LOGIN, UNetWorkEventDef.SUB_GR_LOGON_FINISH, GameNetIdDef.GameNetId), SCRoomLoginSuccess, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GR_LOGIN, UNetWorkEventDef.SUB_GR_LOGON_ERROR, GameNetIdDef.GameNetId), SCRoomLoginError,false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_FRAME, UNetWorkEventDef.SUB_3D_SC_AUTO_SIT, GameNetIdDef.GameNetId), SCAutoSit, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_FRAME, UNetWorkEventDef.SUB_3D_SC_ROOM_INFO_OFFLINE, GameNetIdDef.GameNetId), ServerOffine, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GF_FRAME, UNetWorkEventDef.SUB_GF_SCENE, GameNetIdDef.GameNetId), SCGameSceneMsg, false);
            
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_ENTER, GameNetIdDef.GameNetId), TablePlayerEnter, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_LEAVE, GameNetIdDef.GameNetId), TablePlayerLeave, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_STATUS, GameNetIdDef.GameNetId), TablePlayerStatus, false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_SCORE, GameNetIdDef.GameNetId), TablePlayerScore, false);
        }

        /// <summary>
        /// Server confirmed the room login; the default response is to request an automatic seat.
        /// </summary>
        protected virtual void SCRoomLoginSuccess(CSBuffer buffer)
        {
            SendMsgAutoSit();
        }

        private void SendMsgAutoSit()
        {
            var msg = CSBuffer.New();
            msg.mid = UNetWorkEventDef.MDM_3D_FRAME;
            msg.sid = UNetWorkEventDef.SUB_3D_CS_AUTO_SIT;
            // Every message built here uses GameNetIdDef.GameNetId, matching the ids the handlers
            // subscribe with.
            msg.netid = GameNetIdDef.GameNetId;
            GameUNetWorkManager.Instance.Send(msg);
        }

        protected virtual void SCRoomLoginError(CSBuffer buffer)
        {
            // Reads a long error code and shows the localized text for key error_code_{code}, so
            // code 3 looks up error_code_3; the game is then left.
            long err = buffer.ReadLong();
            SingleMono<TipsManager>.Instance.ShowTips(Main.GameEntry.Localization.GetString($"error_code_{err}"));

            Main.GameEntry.Event.Fire(this, LeaveGameEventArgs.Create(""));
        }

        /// <summary>
        /// Empty hook for the scene message.
        /// </summary>
        protected virtual void SCGameSceneMsg(CSBuffer buffer)
        {

        }

        protected virtual void SCAutoSit(CSBuffer buffer)
        {
            // One byte result: 0 means seated and the table data is requested next; any other
            // value leaves the game.
            var result = buffer.ReadByte();
            if (result == 0)
            {
                SendMsgGameInfo();//请求桌子数据
            }
            else
            {
                Main.GameEntry.Event.Fire(this, LeaveGameEventArgs.Create(""));
            }
        }

        /// <summary>
        /// A room-offline message leaves the game the same way a failed login does.
        /// </summary>
        protected virtual void ServerOffine(CSBuffer buffer)
        {
            Main.GameEntry.Event.Fire(this, LeaveGameEventArgs.Create(""));
        }

        /// <summary>
        /// Sends a leave-game request with no payload.
        /// </summary>
        public virtual void SendQuitGame()
        {
            var msg = CSBuffer.New();
            msg.mid = UNetWorkEventDef.MDM_GR_USER;
            msg.sid = UNetWorkEventDef.SUB_GR_USER_LEFT_GAME_REQ;
            msg.netid = GameNetIdDef.GameNetId;
            GameUNetWorkManager.Instance.Send(msg);
        }

        private void SendMsgGameInfo()
        {
            var msg = CSBuffer.New();
            msg.mid = UNetWorkEventDef.MDM_GF_FRAME;
            msg.sid = UNetWorkEventDef.SUB_GF_INFO;
            msg.netid = GameNetIdDef.GameNetId;
            // The single zero byte is the whole payload of the table data request.
            msg.WriteByte(0);
            GameUNetWorkManager.Instance.Send(msg);
        }

        /// <summary>
        /// Removes exactly the nine subscriptions made in AddMsgEvent; Dispose calls it even if
        /// Init never ran.
        /// </summary>
        public virtual void RemoveMsgEvent()
        {
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GR_LOGIN, UNetWorkEventDef.SUB_GR_LOGON_FINISH, GameNetIdDef.GameNetId), SCRoomLoginSuccess);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GR_LOGIN, UNetWorkEventDef.SUB_GR_LOGON_ERROR, GameNetIdDef.GameNetId), SCRoomLoginError);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_FRAME, UNetWorkEventDef.SUB_3D_SC_AUTO_SIT, GameNetIdDef.GameNetId), SCAutoSit);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_FRAME, UNetWorkEventDef.SUB_3D_SC_ROOM_INFO_OFFLINE, GameNetIdDef.GameNetId), ServerOffine);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_GF_FRAME, UNetWorkEventDef.SUB_GF_SCENE, GameNetIdDef.GameNetId), SCGameSceneMsg);
            
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_ENTER, GameNetIdDef.GameNetId), TablePlayerEnter);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_LEAVE, GameNetIdDef.GameNetId), TablePlayerLeave);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_STATUS, GameNetIdDef.GameNetId), TablePlayerStatus);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MDM_3D_TABLE_USER_DATA, UNetWorkEventDef.SUB_3D_TABLE_USER_SCORE, GameNetIdDef.GameNetId), TablePlayerScore);
        }

        /// <summary>
        /// Called from AbstractGameEntry.ConnectSuccess once the game socket connects. Payload
        /// order is two Int32 values of 1, the user id, the password in a 66-length field and the
        /// machine code in a 200-length field; the reply arrives at SCRoomLoginSuccess or
        /// SCRoomLoginError.
        /// </summary>
        public virtual void SendMsgLoginRoom()
        {
            var msg = CSBuffer.New();
            msg.mid = UNetWorkEventDef.MDM_GR_LOGIN;
            msg.sid = UNetWorkEventDef.SUB_GR_LOGON_USERID_MACHINE;
            msg.netid = GameNetIdDef.GameNetId;
            msg.WriteInt32(1);
            msg.WriteInt32(1);
            msg.WriteInt32(SingleMono<UserDataManager>.Instance.UserData.UserId);
            msg.WriteString(SingleMono<UserDataManager>.Instance.UserData.Password, 66);
            msg.WriteString(Utils.GetMachineCode(), 200);
            GameUNetWorkManager.Instance.Send(msg);
        }

        /// <summary>
        /// Table-player hooks do nothing here; subclasses override them to read the buffer.
        /// </summary>
        public virtual void TablePlayerEnter(CSBuffer buffer)
        {

        }
        public virtual void TablePlayerLeave(CSBuffer buffer)
        {

        }
        public virtual void TablePlayerStatus(CSBuffer buffer)
        {

        }
        public virtual void TablePlayerScore(CSBuffer buffer)
        {

        }
    }
}
