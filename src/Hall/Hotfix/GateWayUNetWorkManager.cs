/*
 * Handles the gateway channel, whose job is to give the client a hall address. After connecting it
 * sends the machine code. The reply carries a port and IPv4 addresses, and the first address is
 * stored in GameConfig before HallUNetWorkManager starts. Reconnect differs from the base: Connect
 * resets neither flag nor counter, and DisConnect retries only until the first success, using
 * m_IsConnectSuccess to tell the two cases apart.
 */
using System.Collections.Generic;
using GameFramework.Event;
using Main;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameEntry = Main.GameEntry;

namespace Hall.Hotfix
{
public class GateWayUNetWorkManager : BaseUNetWorkManager {
    private static GateWayUNetWorkManager m_Instance;
    public static GateWayUNetWorkManager Instance {
      get {
                if (m_Instance == null) {
                    m_Instance = new GateWayUNetWorkManager();
                }
                return m_Instance;
            }
        }

    public void InitManager()
    {
        // Reset here because Connect in this class does not clear it, and DisConnect reads it to
        // choose between a retry and a quiet reset.
        m_IsConnectSuccess = false;
        Init();
        Connect();
    }

    public override void Init() {
        m_USocketName = USocketNameDef.GateWay;
        // The address comes from GameConfig each time Init runs, so a reconnect picks up changed
        // values.
        m_NetIP = GameConfig.GateWayIp;
        m_NetPort = GameConfig.GateWayPort;
        m_NetId = GameNetIdDef.GateWayNetId;
        base.Init();
    }

   
    public override void Connect()
    {
        if (m_USocket == null)
        {
            Init();
        }
        m_USocket.Connect(m_NetIP, m_NetPort, m_NetId);
    }

    public override void DisConnect()
    {
        Log.Error("DisConnect name =" + m_USocketName);
        if (m_USocket != null)
        {
            m_USocket.OnDestroy();
            GameEntry.USocket.DestroyUSocketChannel(m_USocketName);
        }
        TimerManager.Instance.CancelTimerEvent(this);
        this.m_USocket = null;
        // Retries happen only while no connect has succeeded. A drop after a success just clears
        // the flag, with no reconnect and no event.
        if (!m_IsConnectSuccess)
        {
            if (NowReConnectTimes < MaxReConnectTimes)
            {
                NowReConnectTimes += 1;
                Connect();
            }
            else
            {
                NowReConnectTimes = 0;
                GameEntry.Event.Fire(this,DisNetWorkEventArgs.Create(m_USocketName));
            }
        }
        else {
            m_IsConnectSuccess = false;
        }
    }

    public override void UNetWorkMsgReceive(CSBuffer buff)
    {
        ushort mid = buff.mid;
        ushort sid = buff.sid;
        int netid = buff.netid;
        if (mid == UNetWorkEventDef.MID_COMMON_MESSAGE_ID)
        {
            if (sid == UNetWorkEventDef.SID_COMMON_SOCKET_ID)
            {
                var cs = CSBuffer.New();
                cs.WriteUInt16(0);
                cs.mid = UNetWorkEventDef.MID_COMMON_MESSAGE_ID;
                cs.sid = UNetWorkEventDef.SID_COMMON_SOCKET_ID;
                // Heartbeat reply as in the base, always tagged with the gateway net id. No
                // watchdog counter is reset because this class starts no watchdog.
                cs.netid = GameNetIdDef.GateWayNetId;
                m_USocket.Send(cs);
                buff.Dispose();
                return;
            }
            else if (sid == UNetWorkEventDef.SID_COMMON_EXCEPTION_ID)
            {
                DisConnect();
                buff.Dispose();
                return;
            }
        }
        else {
            if (sid == UNetWorkEventDef.SID_COMMON_EXCEPTION_ID)
            {
                // Reply layout: a UInt16 port, then four bytes per IPv4 address. The count comes
                // from buff.Length: a Length of 14 gives (14 - 2) / 4 = 3 addresses, and leftover
                // bytes fewer than four are ignored.
                var port = buff.ReadUInt16();
                int iplen = ((buff.Length - 2) / 4);
                List<string> ipArr = new List<string>();
                for (int i = 0; i < iplen; i++)
                {
                    int ipOne = buff.ReadByte();
                    int ipTwo = buff.ReadByte();
                    int ipThree = buff.ReadByte();
                    int ipFour = buff.ReadByte();
                    string ip = string.Format("{0}.{1}.{2}.{3}", ipOne, ipTwo, ipThree, ipFour);
                    ipArr.Add(ip);
                }
                // Only the first address is used. It and the port go into GameConfig before the
                // hall manager starts, because HallUNetWorkManager.Init reads them from there.
                GameConfig.HallIp = ipArr[0];
                GameConfig.HallPort = port;
                
                HallUNetWorkManager.Instance.InitManager();
            }
        }
        buff.Dispose();
    }

    public override void ConnectSuccess() {
        m_IsConnectSuccess = true;
        // There is no watchdog and no reset of the reconnect counter here. The only action is a
        // request carrying Utils.GetMachineCode(), sent with the sid that the reply branch above
        // waits for.
        TimerManager.Instance.AddTimerEvent(this, 0.02f, (long tid) =>
        {
            if (m_USocket != null)
            {
                var cs = CSBuffer.New();
                cs.WriteString(Utils.GetMachineCode(), 200);
                cs.mid = UNetWorkEventDef.MID_COMMON_SOCKET_ID;
                cs.sid = UNetWorkEventDef.SID_COMMON_EXCEPTION_ID;
                cs.netid = GameNetIdDef.GateWayNetId;
                m_USocket.Send(cs);
            }
        }, 1);
    }
}
}
