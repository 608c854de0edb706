/*
 * Game-server channel as a lazily created singleton. Init sets the name and net id but not the
 * address, so SetIpAndPort must run before InitManager. Its ConnectSuccess replaces the base
 * version: it calls the callback from SetIpAndPort instead of firing the connect event, leaves
 * m_IsConnectSuccess unchanged, and sends a game-frame probe.
 */
using Main;
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace Hall.Hotfix
{
public class GameUNetWorkManager : BaseUNetWorkManager {
    private static GameUNetWorkManager m_Instance;
    public static GameUNetWorkManager Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new GameUNetWorkManager();
            }
            return m_Instance;
        }
    }

    public void InitManager() {
        Init();
        Connect();
    }

    public override void Init() {
        m_USocketName = USocketNameDef.Game;
        m_NetId = GameNetIdDef.GameNetId;
        base.Init();
    }

    private System.Action UNetWorkSuccess;
    public void SetIpAndPort(string ip, int port, System.Action callback)
    {
        m_NetIP = ip;
        m_NetPort = port;
        UNetWorkSuccess = callback;
    }

    public override void ConnectSuccess() {
        NowReConnectTimes = 0;
        // The stored callback runs on every successful connect, including each one that follows a
        // reconnect.
        if(UNetWorkSuccess != null)
        {
            this.UNetWorkSuccess();
        }
        // The base heartbeat handler, inherited unchanged, resets this watchdog's counter.
        TimerManager.Instance.AddTimerEvent(this, 5f, (long tid) =>
           {
               m_DisHeartBeatTime += 5;
               if (m_DisHeartBeatTime >= MAX_DIS_HEARTBEAT_TIME)
               {
                   Log.Error("heart timeout disconnect");
                   DisConnect();
               }
           });

        TimerManager.Instance.AddTimerEvent(this, 0.02f, (long tid) =>
        {
            if (m_USocket != null)
            {
                var cs = CSBuffer.New();
                cs.mid = UNetWorkEventDef.MDM_3D_FRAME;
                cs.sid = UNetWorkEventDef.SUB_3D_CS_G_CHECK_CLIENT_NETWORK;
                cs.netid = GameNetIdDef.GameNetId;
                m_USocket.Send(cs);
            }
        }, 1);
    }
}
}
