// Stand-in for the Unity player's launch scene: the objects its scene file would hold, built in code.
using GameFramework.Resource;
using Hall.Hotfix;
using Main;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace Player
{
    public static class LaunchScene
    {
        /// <summary>
        /// Builds the scene and points the client at the servers. updatableDir null keeps editor resource mode.
        /// </summary>
        public static void Build(string host, int gatewayPort, int hallPort, string updatableDir)
        {
            GameConfig.GateWayIp = host;
            GameConfig.GateWayPort = gatewayPort;
            GameConfig.HallIp = host;
            GameConfig.HallPort = hallPort;

            GameObject root = new GameObject("Game Framework");
            GameObject builtin = new GameObject("Builtin");
            builtin.transform.SetParent(root.transform);
            new GameObject("Object Pool").transform.SetParent(builtin.transform);
            BaseComponent baseComponent = builtin.AddComponent<BaseComponent>();
            builtin.AddComponent<EventComponent>();
            builtin.AddComponent<FsmComponent>();
            builtin.AddComponent<ObjectPoolComponent>();
            ResourceComponent resource = builtin.AddComponent<ResourceComponent>();
            builtin.AddComponent<ConfigComponent>();
            builtin.AddComponent<LocalizationComponent>();
            builtin.AddComponent<DataTableComponent>();
            builtin.AddComponent<SettingComponent>();
            UIComponent ui = builtin.AddComponent<UIComponent>();
            ui.AddUIGroup("Default", 0);
            ui.AddUIGroup("Top", 1);
            builtin.AddComponent<BuiltinDataComponent>().Dialog = new GameObject("Launch Dialog");
            builtin.AddComponent<USocketComponent>();
            if (updatableDir != null)
            {
                baseComponent.EditorResourceMode = false;
                resource.ResourceMode = ResourceMode.Updatable;
                resource.UpdatePrefixUri = updatableDir;
            }
            root.AddComponent<GameEntry>();
        }
    }
}
