/*
 * Unity entry object that publishes the scene's framework components through static properties and
 * then starts the first procedure. Awake records Instance, and Start looks every component up, by
 * which point Awake has run on the scene's active objects. Start then builds the procedure state
 * machine with ProcedureCodeInit as its only procedure and enters it, which loads the hotfix
 * assemblies, so the static properties are filled before any hotfix code can read them.
 */
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace Main
{
    /// <summary>
    /// 游戏入口：持有框架组件，启动后进入代码初始化流程。
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        public static GameEntry Instance { get; private set; }

        public static BaseComponent Base { get; private set; }

        public static ConfigComponent Config { get; private set; }

        public static DataTableComponent DataTable { get; private set; }

        public static EventComponent Event { get; private set; }

        public static FsmComponent Fsm { get; private set; }

        public static LocalizationComponent Localization { get; private set; }

        public static ObjectPoolComponent ObjectPool { get; private set; }

        public static ResourceComponent Resource { get; private set; }

        public static SettingComponent Setting { get; private set; }

        public static UIComponent UI { get; private set; }

        public static BuiltinDataComponent BuiltinData { get; private set; }

        public static USocketComponent USocket { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Each lookup returns the first active loaded object of that type, or null when there
            // is none, leaving that property null.
            Base = FindObjectOfType<BaseComponent>();
            Config = FindObjectOfType<ConfigComponent>();
            DataTable = FindObjectOfType<DataTableComponent>();
            Event = FindObjectOfType<EventComponent>();
            Fsm = FindObjectOfType<FsmComponent>();
            Localization = FindObjectOfType<LocalizationComponent>();
            ObjectPool = FindObjectOfType<ObjectPoolComponent>();
            Resource = FindObjectOfType<ResourceComponent>();
            Setting = FindObjectOfType<SettingComponent>();
            UI = FindObjectOfType<UIComponent>();
            BuiltinData = FindObjectOfType<BuiltinDataComponent>();
            USocket = FindObjectOfType<USocketComponent>();

            // GetModule creates a manager on its first request, so these calls also register the
            // procedure and FSM modules.
            IProcedureManager procedureManager = GameFrameworkEntry.GetModule<IProcedureManager>();
            procedureManager.Initialize(GameFrameworkEntry.GetModule<IFsmManager>(), new ProcedureCodeInit());
            // Entering the procedure runs its OnEnter at once, so the hotfix start happens inside
            // this Start call.
            procedureManager.StartProcedure<ProcedureCodeInit>();
        }
    }
}
