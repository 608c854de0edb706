/*
 * Holds the logged-in player's data: UserData is a plain bag of fields, and UserDataManager owns
 * one instance of it. InitData fills that instance from a server buffer, and logout drops it.
 * Dispose unsubscribes, resets the init flag and drops the data. Clear only drops the data and
 * cancels timers, leaving the logout subscription in place.
 */
using System;
using GameFramework.Event;
using Main;
using UnityEngine;

namespace Hall.Hotfix
{
    public class UserData
    {
        public int UserId;//uint
        public int Sex;//byte
        public int CustomHeader;//byte
        public string Account;
        public string Password;
        public string NickName;
        public string HeaderExtensionName;
        public bool FirstRecharge;//byte
        public int Sign_LeftTime; //签到剩余的秒数
        public int CurrentSignDay_Id;
        public bool TodaySign; //今日是否已签到
        public string PhoneNumber;//注册手机号
        public int ID;//城市ID
        public int TodayHasGetAlmsCount;//今日已领取救济金次数（德扑0代表未领取）
        public bool IsBuniness;
        public int UpID;
    }

    /// <summary>
    /// 玩家基本数据管理器
    /// </summary>
    public class UserDataManager : SingleMono<UserDataManager>
    {
        private UserData m_UserData;
        
        private bool m_isinit;
        
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // A repeat call only replaces missing data, as after Clear, and never subscribes a
            // second time.
            if (m_isinit)
            {
                if (m_UserData == null)
                {
                    m_UserData =new UserData();
                }
                return;
            }   

            m_isinit = true;
            m_UserData =new UserData();
            Subscribe();
        }

        /// <summary>
        /// Returns null after Dispose or Clear until Init or InitData creates a new instance.
        /// </summary>
        public UserData UserData
        {
            get => m_UserData;
        }

        #region 订阅事件

        /// <summary>
        /// 订阅事件
        /// </summary>
        private void Subscribe()
        {
            GameEntry.Event.Subscribe(LoginOutEventArgs.EventId,LoginOut);
        }
        /// <summary>
        /// 取消订阅
        /// </summary>
        private void UnSubscribe()
        {
            GameEntry.Event.Unsubscribe(LoginOutEventArgs.EventId, LoginOut);
        }
        private void LoginOut(object sender, GameEventArgs args)
        {
            Dispose();
        }
        #endregion

        #region 事件管理

        public void InitData(CSBuffer buffer)
        {
            // Calling Init here keeps InitData usable after Dispose or Clear. After Clear, Init
            // only recreates the data; after Dispose, it also subscribes to logout again.
            if (m_UserData==null)
            {
                Init();
            }
            // The read order follows the wire layout, not the field order in UserData: Account,
            // NickName, then Password, each string after its ushort length. CurrentSignDay_Id
            // arrives as a single byte and is widened to int.
            m_UserData.UserId = buffer.ReadInt();
            m_UserData.Sex = buffer.ReadByte();
            m_UserData.CustomHeader = buffer.ReadByte();
            m_UserData.Account = buffer.ReadString(buffer.ReadUshort());
            m_UserData.NickName = buffer.ReadString(buffer.ReadUshort());
            m_UserData.Password = buffer.ReadString(buffer.ReadUshort());
            m_UserData.HeaderExtensionName = buffer.ReadString(buffer.ReadUshort());
            m_UserData.FirstRecharge = buffer.ReadBoolean();
            m_UserData.Sign_LeftTime = buffer.ReadInt();
            m_UserData.CurrentSignDay_Id = buffer.ReadByte();
            m_UserData.TodaySign = buffer.ReadBoolean();
            m_UserData.PhoneNumber = buffer.ReadString(buffer.ReadUshort());
            m_UserData.ID = buffer.ReadInt();
            m_UserData.TodayHasGetAlmsCount = buffer.ReadInt();
            m_UserData.IsBuniness = buffer.ReadBoolean();
            m_UserData.UpID = buffer.ReadInt();
           
        }

        /// <summary>
        /// 账号下线
        /// </summary>
        /// <param name="buffer"></param>
        private void SCAccountOfflineCallBack(CSBuffer buffer)
        {
            //销毁个人中心管理器
            SingleMono<PersonalInfoManager>.Instance.Dispose();
            //销毁房间列表管理器
            SingleMono<RoomInfoManager>.Instance.Dispose();
            //销毁用户数据管理器
            Dispose();
            //发出登出事件
            GameEntry.Event.Fire(null,LoginOutEventArgs.Create());
            //断开网络
            HallUNetWorkManager.Instance.DoDisConnect();
           
        }

        #endregion

        /// <summary>
        /// 系统清掉
        /// </summary>
        public override void Dispose()
        {
            m_isinit = false;
            UnSubscribe();
            // The data is dropped after unsubscribing, and timer events tied to this manager are
            // cancelled so none of them fires after logout.
            m_UserData = null;
            //系统登出了将计时器事件停止
            TimerManager.Instance.CancelTimerEvent(this);

        }
        /// <summary>
        /// 游戏内操作
        /// </summary>
        public void Clear()
        {
            m_UserData = null;
            TimerManager.Instance.CancelTimerEvent(this);
        }
    }
}
