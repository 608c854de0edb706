/*
 * Defines the event argument types the hall fires through the framework event system: disconnect,
 * download progress, entering and leaving a game, loading done, logout, login success, UI events,
 * connect success, reconnection and user property change. Each type follows one pattern. A static
 * EventId, taken from the hash code of its own type and returned by Id, lets subscribers match the
 * event kind. A static Create acquires an instance from ReferencePool and fills its fields. Clear
 * resets those fields when the pool takes the instance back, so a reused instance starts from the
 * same values as a new one.
 */
using System;
using GameFramework;
using GameFramework.Event;

namespace Hall.Hotfix
{
    /// <summary>
    /// 断开连接
    /// </summary>
    public sealed class DisNetWorkEventArgs : GameEventArgs
    {
        public DisNetWorkEventArgs()
        {
            // The constructor and Clear set the same starting value, so a newly built instance and
            // a pooled one look alike.
            NetName = string.Empty;
        }

        /// <summary>
        /// The hash of the type object stays the same for the whole run, so subscribing with
        /// DisNetWorkEventArgs.EventId and firing an instance of this type meet on the same id.
        /// </summary>
        public static readonly int EventId = typeof(DisNetWorkEventArgs).GetHashCode();

        public override int Id
        {
            // Id returns the shared static value, so every instance of the type reports the same
            // id.
            get { return EventId; }
        }
        
        /// <summary>
        /// 网络名称
        /// </summary>
        public string NetName { private set; get; }
        
        public static DisNetWorkEventArgs Create(string name)
        {
            // Acquire may return an instance that was used before; the name is set on every call,
            // so no earlier value carries over.
            DisNetWorkEventArgs disNetWorkEventArgs = ReferencePool.Acquire<DisNetWorkEventArgs>();
            disNetWorkEventArgs.NetName = name;
            return disNetWorkEventArgs;
        }
        
        public override void Clear()
        {
            NetName = string.Empty;
        }
    }


    /// <summary>
    /// 下载进度
    /// </summary>
    public sealed class DownLoadEventArgs : GameEventArgs
    {
        public DownLoadEventArgs()
        {
            Progress = 0;
        }

        public static readonly int EventId = typeof(DownLoadEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        public float Progress { private set; get; }

        public static DownLoadEventArgs Create(float progress)
        {
            DownLoadEventArgs downLoadEventArgs = ReferencePool.Acquire<DownLoadEventArgs>();
            // The progress value is stored exactly as passed; no range is enforced here.
            downLoadEventArgs.Progress = progress;
            return downLoadEventArgs;
        }
        public override void Clear()
        {
            Progress = 0;
        }
    }

    /// <summary>
    /// 进入游戏
    /// </summary>
    public sealed class EnterGameEventArgs : GameEventArgs
    {
        public EnterGameEventArgs()
        {
            GameName = string.Empty;
        }

        public static readonly int EventId = typeof(EnterGameEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }
        
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string GameName { private set; get; }
        
        public static EnterGameEventArgs Create(string id)
        {
            EnterGameEventArgs enterGameEventArgs = ReferencePool.Acquire<EnterGameEventArgs>();
            // The parameter is named id but is stored as GameName. RoomInfoManager passes
            // "TeenPatti" here when the first room of game id 2 arrives.
            enterGameEventArgs.GameName = id;
            return enterGameEventArgs;
        }
        
        public override void Clear()
        {
            GameName = string.Empty;
        }
    }

    /// <summary>
    /// 离开游戏
    /// </summary>
    public sealed class LeaveGameEventArgs : GameEventArgs
    {
        public LeaveGameEventArgs()
        {
            GameName = string.Empty;
        }

        public static readonly int EventId = typeof(LeaveGameEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 游戏名称
        /// </summary>
        public string GameName { private set; get; }

        public static LeaveGameEventArgs Create(string name)
        {
            LeaveGameEventArgs leaveGameEventArgs = ReferencePool.Acquire<LeaveGameEventArgs>();
            leaveGameEventArgs.GameName = name;
            // Like the other name-carrying types, the name is overwritten on every acquire and
            // reset to the empty string by Clear.
            return leaveGameEventArgs;
        }
        
        public override void Clear()
        {
            GameName = string.Empty;
        }
    }

    /// <summary>
    /// 加载完成
    /// </summary>
    public sealed class LoadingValueEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadingValueEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// The event carries no data: subscribers learn only that it happened, so Clear has nothing
        /// to reset.
        /// </summary>
        public static LoadingValueEventArgs Create()
        {
            LoadingValueEventArgs loadingValueEventArgs = ReferencePool.Acquire<LoadingValueEventArgs>();
            return loadingValueEventArgs;
        }

        public override void Clear()
        {
        }
    }

    /// <summary>
    /// 登出事件
    /// </summary>
    public class LoginOutEventArgs : GameEventArgs
    {
        public LoginOutEventArgs()
        {
            UserData = default;
        }

        public static readonly int EventId = typeof(LoginOutEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 用户数据
        /// </summary>
        public object UserData { private set; get; }

        public static LoginOutEventArgs Create()
        {
            // Create never assigns UserData and the setter is private, so the property stays null
            // for every event made here.
            LoginOutEventArgs loginOutEventArgs = ReferencePool.Acquire<LoginOutEventArgs>();
            return loginOutEventArgs;
        }
        
        public override void Clear()
        {
            UserData = default;
        }
    }

    /// <summary>
    /// 登录成功
    /// </summary>
    public sealed class LoginSuccessEventArgs : GameEventArgs
    {
        public LoginSuccessEventArgs()
        {
            UserData = default;
        }

        public static readonly int EventId = typeof(LoginSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 用户数据
        /// </summary>
        public object UserData { private set; get; }

        public static LoginSuccessEventArgs Create()
        {
            // As with logout, UserData is never given a value, so handlers always read null.
            LoginSuccessEventArgs loginSuccessEventArgs = ReferencePool.Acquire<LoginSuccessEventArgs>();
            return loginSuccessEventArgs;
        }
        
        public override void Clear()
        {
            UserData = default;
        }
    }

    /// <summary>
    /// 界面事件
    /// </summary>
    public sealed class UIEventArgs : GameEventArgs
    {
        public UIEventArgs()
        {
            EventName = string.Empty;
            UserData = default(object);
        }

        public static readonly int EventId = typeof(UIEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }
        
        /// <summary>
        /// 事件名称
        /// </summary>
        public string EventName { private set; get; }
        
        /// <summary>
        /// 用户数据
        /// </summary>
        public object UserData { private set; get; }
        
        public static UIEventArgs Create(string name,object data)
        {
            UIEventArgs uiEventArgs = ReferencePool.Acquire<UIEventArgs>();
            uiEventArgs.EventName = name;
            // The name and data come straight from the caller. A null name is stored as given,
            // while Clear puts back the empty string.
            uiEventArgs.UserData = data;
            return uiEventArgs;
        }
        public override void Clear()
        {
            EventName = string.Empty;
            UserData = default(object);
        }
    }

    /// <summary>
    ///  连接成功
    /// </summary>
    public sealed class UNetWorkConnectSuccessArgs : GameEventArgs
    {
        public UNetWorkConnectSuccessArgs()
        {
            NetName = string.Empty;
        }

        public static readonly int EventId = typeof(UNetWorkConnectSuccessArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 网络名称
        /// </summary>
        public string NetName { private set; get; }

        public static UNetWorkConnectSuccessArgs Create(string name)
        {
            UNetWorkConnectSuccessArgs uNetWorkConnectSuccessArgs =
                ReferencePool.Acquire<UNetWorkConnectSuccessArgs>();
            // NetName tells handlers which connection succeeded; it is stored as given on every
            // acquire.
            uNetWorkConnectSuccessArgs.NetName = name;
            return uNetWorkConnectSuccessArgs;
        }
        
        public override void Clear()
        {
            NetName = string.Empty;
        }
    }

    /// <summary>
    ///  重连事件
    /// </summary>
    public sealed class UNetWorkReConnectionEventArgs : GameEventArgs
    {
        public UNetWorkReConnectionEventArgs()
        {
            NetName = string.Empty;
        }

        public static readonly int EventId = typeof(UNetWorkReConnectionEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 网络名称
        /// </summary>
        public string NetName { private set; get; }

        public static UNetWorkReConnectionEventArgs Create(string name)
        {
            UNetWorkReConnectionEventArgs uNetWorkReConnectionEventArgs =
                ReferencePool.Acquire<UNetWorkReConnectionEventArgs>();
            // The reconnecting connection's name is stored the same way and reset by Clear.
            uNetWorkReConnectionEventArgs.NetName = name;
            return uNetWorkReConnectionEventArgs;
        }
        
        public override void Clear()
        {
            NetName = string.Empty;
        }
    }

    /// <summary>
    /// 玩家属性改变事件
    /// </summary>
    public class UserPropChangeEventArgs : GameEventArgs
    {
        
        public UserPropChangeEventArgs()
        {
            
        }

        public static readonly int EventId = typeof(UserPropChangeEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// 玩家属性ID
        /// </summary>
        public int PropId { get; set; }


        public static UserPropChangeEventArgs Create(int id)
        {
            UserPropChangeEventArgs userPropChangeEventArgs = ReferencePool.Acquire<UserPropChangeEventArgs>();
            // PropId has a public setter, and Clear leaves it untouched. Create assigns it on
            // every acquire, so an event built through Create always carries the id passed in.
            userPropChangeEventArgs.PropId = id;
            return userPropChangeEventArgs;
        }

        public override void Clear()
        {
           
        }
       
    }
}
