/*
 * Runs one named socket channel and its reconnect policy. Subclasses fill in the name, address and
 * net id, and then Init creates the channel and binds four callbacks that drive everything else. A
 * Success state calls ConnectSuccess, which starts an idle watchdog and a probe send and fires a
 * connect event. Any other state, a timeout or an error calls DisConnect, which tears the channel
 * down and retries through Connect. Incoming buffers are answered as heartbeats, turned into a
 * disconnect, or passed to EventManager. The callbacks and timers share the counters
 * m_DisHeartBeatTime and NowReConnectTimes.
 */
using System.Net.Sockets;
using GameFramework.Event;
using Main;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameEntry = Main.GameEntry;

namespace Hall.Hotfix
{
public abstract class BaseUNetWorkManager : IUNetWork {
    /// <summary>
    /// Created in Init under m_USocketName. It is null before Init and after every teardown, and
    /// that null is what makes Connect rebuild it.
    /// </summary>
    public USocket m_USocket;
    public string m_USocketName = string.Empty;
    public string m_NetIP = string.Empty;
    public int m_NetPort = 0;
    public int m_NetId = 0;
    public int MaxReConnectTimes = 3;
    /// <summary>
    /// Upper bound for m_DisHeartBeatTime; with the step of 5 per tick, the watchdog trips after
    /// 600 / 5 = 120 ticks without a server heartbeat.
    /// </summary>
    public const int MAX_DIS_HEARTBEAT_TIME = 600;
    public int m_DisHeartBeatTime = 0;
    public bool m_IsConnectSuccess = false;
    public int NowReConnectTimes = 0;
    public virtual void Init()
    {
        // Subclasses set the name, address and net id before calling this, because the channel is
        // created and the four callbacks are bound here.
        m_USocket = GameEntry.USocket.CreateUSocketChannel(m_USocketName);
        m_USocket.InsertEventCallBack(UNetWorkConnectState, UNetWorkMsgException, UNetWorkTimeOut, UNetWorkMsgReceive);
    }

    public bool NetWorkIsConnect() {
        // True only when a channel exists and its state is Success.
        if (m_USocket == null || m_USocket.socketState != SocketError.Success)
        {
            return false;
        }
        return true;
    }

    public virtual void Send(CSBuffer buffer) {
        if (m_USocket != null && m_USocket.socketState == SocketError.Success)
        {
            m_USocket.Send(buffer);
        }
        else
        {
            // The buffer is not queued; this branch only starts a connect, so the caller must send
            // again once the connect has succeeded.
            Connect();
            Log.Error("send msg exception! socket is null or socketState not Success");
        }
    }

    public virtual void Connect() {
        // Clearing both before connecting keeps a stale flag or watchdog count from the previous
        // session from carrying over.
        m_IsConnectSuccess = false;
        m_DisHeartBeatTime = 0;
        if (m_USocket == null)
        {
            Init();
        }
        m_USocket.Connect(m_NetIP, m_NetPort, m_NetId);
    }

    public virtual void DisConnect() {
        Log.Error("DisConnect name =" + m_USocketName);
        if (m_USocket != null)
        {
            m_USocket.OnDestroy();
            GameEntry.USocket.DestroyUSocketChannel(m_USocketName);
        }
        TimerManager.Instance.CancelTimerEvent(this);
        // Setting the field to null makes the Connect call below run Init, which creates a fresh
        // channel and binds the callbacks again.
        this.m_USocket = null;
        // Each failure retries up to MaxReConnectTimes (3). After that the counter resets and
        // DisNetWork is fired. A successful connect resets it too.
        if (NowReConnectTimes < MaxReConnectTimes)
        {
            NowReConnectTimes += 1;
            Connect();
            GameEntry.Event.Fire(this, UNetWorkReConnectionEventArgs.Create(m_USocketName));
        }
        else
        {
            NowReConnectTimes = 0;
            GameEntry.Event.Fire(this, DisNetWorkEventArgs.Create(m_USocketName));
        }
    }

    public void DoDisConnect() {
        Log.Error("DoDisConnect name =" + m_USocketName);
        if (m_USocket != null)
        {
            m_USocket.OnDestroy();
            GameEntry.USocket.DestroyUSocketChannel(m_USocketName);
        }
        TimerManager.Instance.CancelTimerEvent(this);
        this.m_USocket = null;
        NowReConnectTimes = 0;
    }

    public virtual void UNetWorkConnectState(System.Net.Sockets.SocketError state) {
        if (state == System.Net.Sockets.SocketError.Success)
        {
            this.ConnectSuccess();
        }
        else {
            DisConnect();
        }
    }

    public virtual void UNetWorkTimeOut() {
        // The channel name is read before DisConnect, which destroys the channel and sets the
        // field to null.
        Log.Error(string.Format("{0} connect timeout", m_USocket.name));
        DisConnect();
    }

    public virtual void UNetWorkMsgException(string msg) {
        Log.Error(string.Format("{0} error msg ={1}", m_USocket.name, msg));
        DisConnect();
    }

    public virtual void UNetWorkMsgReceive(CSBuffer buff) {
        ushort mid = buff.mid;
        ushort sid = buff.sid;
        int netid = buff.netid;
        if (mid == UNetWorkEventDef.MID_COMMON_MESSAGE_ID)
        {
            if (sid == UNetWorkEventDef.SID_COMMON_SOCKET_ID)
            {
                // Heartbeat reply: a body of one UInt16 0 with the same mid and sid. If the socket
                // name is neither Hall nor Game, netid keeps whatever CSBuffer.New gave it.
                var cs = CSBuffer.New();
                cs.WriteUInt16(0);
                cs.mid = UNetWorkEventDef.MID_COMMON_MESSAGE_ID;
                cs.sid = UNetWorkEventDef.SID_COMMON_SOCKET_ID;
                if (m_USocketName == USocketNameDef.Hall)
                {
                    cs.netid = GameNetIdDef.HallNetId;
                }
                else if (m_USocketName == USocketNameDef.Game)
                {
                    cs.netid = GameNetIdDef.GameNetId;
                }
                m_USocket.Send(cs);
                buff.Dispose();
                m_DisHeartBeatTime = 0;
                return;
            }
            else if (sid == UNetWorkEventDef.SID_COMMON_EXCEPTION_ID)
            {
                DisConnect();
                buff.Dispose();
                return;
            }
        }
        else
        {
            // Every non-common message goes to EventManager under the id built from mid, sid and
            // netid. The buffer is disposed right after, so handlers must read it during the call.
            // A common-mid message with any other sid is dropped.
            EventManager.Instance.Fire(Utils.ReturnMsgEventId(mid, sid, netid), buff);
        }
        buff.Dispose();
    }

    public virtual void ConnectSuccess() {
        m_IsConnectSuccess = true;
        NowReConnectTimes = 0;
        // Idle watchdog. It advances by 5 per 5-second tick and resets when a server heartbeat
        // arrives or a connect starts.
        TimerManager.Instance.AddTimerEvent(this, 5f, (long tid) =>
           {
               m_DisHeartBeatTime += 5;
               if (m_DisHeartBeatTime >= MAX_DIS_HEARTBEAT_TIME)
               {
                   Log.Error("heart timeout disconnect");
                   DisConnect();
               }
           });

        // Sends a message with fixed ids on a 0.02-second timer. The null check covers a teardown
        // that happens before the timer fires.
        TimerManager.Instance.AddTimerEvent(this, 0.02f, (long tid) =>
         {
             if (m_USocket != null)
             {
                 var cs = CSBuffer.New();
                 cs.mid = 26;
                 cs.sid = 5;
                 if (m_USocketName == USocketNameDef.Hall)
                 {
                     cs.netid = GameNetIdDef.HallNetId;
                 }
                 else if (m_USocketName == USocketNameDef.Game)
                 {
                     cs.netid = GameNetIdDef.GameNetId;
                 }
                 m_USocket.Send(cs);
             }
         }, 1);

        GameEntry.Event.Fire(null, UNetWorkConnectSuccessArgs.Create(m_USocketName));

        // Only the hall channel saves its address to PlayerPrefs.
        if (m_USocketName.Equals(USocketNameDef.Hall))
        {
                PlayerPrefs.SetInt("game_hall_port", GameConfig.HallPort);
                PlayerPrefs.SetString("game_hall_ip", GameConfig.HallIp);
        }
    }
}
}
