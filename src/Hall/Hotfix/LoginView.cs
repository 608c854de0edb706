/*
 * Drives the login screen. Opening it starts the hall network manager, and the visitor button
 * sends a login request built from the platform ID and machine code. Server replies arrive through
 * EventManager subscriptions: a failure shows a localized error for its code, while a success
 * loads user, room and personal data and then fires a login-success event. Disconnect events and
 * clicks inside the button's interval show tips. Closing cancels the timers registered for this
 * form.
 */
using System;
using Hall.Hotfix;
using Main;
using Main.Hotfix;
using UnityEngine;
using UnityEngine.UI;

namespace Hall.Hotfix
{
    public class LoginView : UGuiForm
    {
        
        [SerializeField]
        private Button VisitorLoginBtn;

        [SerializeField]
        private Button PrivacyBtn;


        protected override void OnInit(object userData)
        {
            m_IsAni = false;
            base.OnInit(userData);
            AddUIEvent();
        }
        
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            StartConnectNetwork();
        }
        /// <summary>
        /// 关闭界面。
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            SingleMono<TimerManager>.Instance.CancelTimerEvent(this);
        }

        #region 网络请求

        private void StartConnectNetwork()
        {
            HallUNetWorkManager.Instance.InitManager();
        }
        
        #endregion

       

        private void AddUIEvent()
        {
            VisitorLoginBtn.onClick.AddListener(OnClickVisitorLogin);
            (VisitorLoginBtn as ExpandButton).IntervalNotEnoughCallback.AddListener(OnClickTooFast);
            // PrivacyBtn is optional. When it is assigned, it opens a fixed privacy-policy page
            // through Application.OpenURL.
            PrivacyBtn?.onClick.AddListener(() =>
            {
                Application.OpenURL("https://docs.example/privacy-policy/privacy");
            });
        }

        

        protected override void AddMsgEvent()
        {
            // The event ID combines main ID, sub ID and net ID, so these handlers see only login
            // replies on the hall connection. The same three values must be passed to UnSubscribe
            // for removal to match.
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_LOGIN_FAILE,GameNetIdDef.HallNetId), SCLoginFailedCallBack,false);
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_LOGIN_SUCCESS,GameNetIdDef.HallNetId), SCLoginSuccessCallBack,false);
            GameEntry.Event.Subscribe(DisNetWorkEventArgs.EventId, DisNetWorkEvent);
        }

        protected override void RemoveMsgEvent()
        {
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_LOGIN_FAILE,GameNetIdDef.HallNetId), SCLoginFailedCallBack);
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID, UNetWorkEventDef.SID_SC_LOGIN_SUCCESS,GameNetIdDef.HallNetId), SCLoginSuccessCallBack);
            GameEntry.Event.Unsubscribe(DisNetWorkEventArgs.EventId, DisNetWorkEvent);
        }
        
        #region UI点击事件

        void DisNetWorkEvent(object sender, GameFramework.Event.GameEventArgs args)
        {
            SingleMono<TipsManager>.Instance.ShowTips( GameEntry.Localization.GetString("NetWorkConnectFailed"));
        }

        private void OnClickVisitorLogin()
        {
            CSBuffer buffer = CSBuffer.New();
            buffer.mid = UNetWorkEventDef.MID_LOGIN_ID;
            buffer.sid = UNetWorkEventDef.SID_CS_LOGIN;
            buffer.netid = GameNetIdDef.HallNetId;
            // The field order and fixed widths make up the request layout: platform byte, a byte
            // of 1, two empty strings of width 64 and 66, then the machine code in width 200.
            buffer.WriteByte((int)Utils.GetPlatformID());
            buffer.WriteByte(1);
            buffer.WriteString("", 64);
            buffer.WriteString("", 66);
            buffer.WriteString(Utils.GetMachineCode(), 200);
            HallUNetWorkManager.Instance.Send(buffer);
        }

        private void OnClickTooFast()
        {
            SingleMono<TipsManager>.Instance.ShowTips(GameEntry.Localization.GetString("CLICKTOOFAST"));
        }

        #endregion

        #region MsgEventCallBack

        void SCLoginFailedCallBack(CSBuffer buffer)
        {
            // The failure body starts with a ushort error code, which becomes a localization key
            // such as error_code_5.
            ushort errorId = buffer.ReadUInt16();
            SingleMono<TipsManager>.Instance.ShowTips( GameEntry.Localization.GetString("error_code_" + errorId));
        }
        
        void SCLoginSuccessCallBack(CSBuffer buffer)
        {
            //解析数据
            SingleMono<UserDataManager>.Instance.InitData(buffer);
            SingleMono<RoomInfoManager>.Instance.Init();
            SingleMono<PersonalInfoManager>.Instance.Init();
            GameEntry.Event.Fire(this, LoginSuccessEventArgs.Create());
        }
        
        
        #endregion
    }
    
    
}
