/*
 * Hall-server channel singleton. Init copies HallIp and HallPort from GameConfig, so they must
 * already hold the gateway's answer when InitManager creates the channel and connects.
 */
using Main;
using UnityEngine;

namespace Hall.Hotfix
{
public class HallUNetWorkManager : BaseUNetWorkManager {
    private static HallUNetWorkManager m_Instance;
    public static HallUNetWorkManager Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new HallUNetWorkManager();
            }
            return m_Instance;
        }
    }

    public void InitManager() {
        Init();
        Connect();
    }

    public override void Init() {
        m_USocketName = USocketNameDef.Hall;
        m_NetIP = GameConfig.HallIp;
        m_NetPort = GameConfig.HallPort;
        m_NetId = GameNetIdDef.HallNetId;
        base.Init();
    }
}
}
