/*
 * Boots the hotfix code. Start loads supplementary metadata for a fixed list of AOT assemblies
 * from StreamingAssets, one coroutine per assembly, and a shared counter waits until every load
 * has called back. StartHotfix then replaces the procedure state machine with the hotfix
 * procedures, installs a handler for unobserved task exceptions and enters the preload procedure.
 */
using GameFramework;
using System;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using Hall.Hotfix;
using System.Threading.Tasks;
using HybridCLR;
using Main;
using UnityEngine;
using UnityEngine.Networking;
using Log = UnityGameFramework.Runtime.Log;

namespace Hall.Hotfix
{
    public static class HotfixEntry
    {
        /// <summary>
        /// 补充元数据dll的列表
        /// </summary>
        public static readonly string[] AOTDllNames = new string[]
        {
            // mscorlib.dll 是补充元数据dll的必要文件
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "UnityGameFramework.Runtime.dll",
            "LitJSON.dll",
            "GameFramework.dll",
            "Main.dll"
        };

        /// <summary>
        /// 补充AOT代码
        /// </summary>
        private static int AOTDllCount;

        private static int AOTLoadedCount;
        
        public static void Start()
        {
            LoadMetadataDll();
        }
        public static void LoadMetadataDll()
        {
             // Both counters are reset before any coroutine starts. With the seven listed names,
             // StartHotfix runs on the seventh callback, in whatever order the downloads finish.
             AOTDllCount = AOTDllNames.Length;
             AOTLoadedCount = 0;
            for (int i = 0; i < AOTDllCount; i++)
            {
                // The name is held in a local declared inside the loop body, so each callback logs
                // the name of its own assembly.
                var dllName = AOTDllNames[i];
                GameEntry.Instance.StartCoroutine(LoadMetadataDll(dllName, dllBytes =>
                {
                    if (dllBytes == null)
                    {
                        UnityGameFramework.Runtime.Log.Error("无数据:{0}不存在", dllName);
                        // A missing dll is logged and skipped, but still counted, so the hotfix
                        // starts once every load has answered.
                    }
                    else
                    {
                        HybridCLR.RuntimeApi.LoadMetadataForAOTAssembly(dllBytes, HomologousImageMode.Consistent);
                    }
                    AOTLoadedCount++;
                    if (AOTLoadedCount == AOTDllCount)
                    {
                        StartHotfix();
                    }
                }));
            }
        }

        private static System.Collections.IEnumerator LoadMetadataDll(string assetName, Action<byte[]> call)
        {
            // Each file is requested as its name plus ".bytes" under StreamingAssets, for example
            // "System.Core.dll.bytes". An HTTP or network error passes null to the callback
            // instead of throwing.
            var uri = new Uri(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, assetName + ".bytes"));
            using var request = UnityWebRequest.Get(uri);
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                call(null);
            }
            else
            {
                call(request.downloadHandler.data);
            }
        }
        
        
        /// <summary>
        /// 启动热更逻辑
        /// </summary>
        private static void StartHotfix()
        {
            //销毁Dialog
            GameEntry.BuiltinData.DestroyDialog();

            GameEntry.Instance.gameObject.AddComponent<SpriteAtlasBinding>();
            
            #region 添加流程
                
            // The existing procedure state machine is destroyed first so the procedure manager can
            // build a new one from the hotfix procedure list below.
            GameEntry.Fsm.DestroyFsm<IProcedureManager>();

            IProcedureManager procedureManager = GameFrameworkEntry.GetModule<IProcedureManager>();

            ProcedureBase[] procedures = new ProcedureBase[]
            {
                new ProcedureLogin(),
                new ProcedureHall(),
                new ProcedureLoading(),
                new ProcedureGame(),
                new ProcedureDownload(),
                new ProcedurePreload(),
            };
            procedureManager.Initialize(GameFrameworkEntry.GetModule<IFsmManager>(),procedures);

            #endregion



            // The handler is registered before the first procedure starts. SetObserved stops the
            // exception from escalating, and returning true from Handle marks every inner
            // exception as handled, so Handle does not rethrow.
            TaskScheduler.UnobservedTaskException += (sender, eventArgs) => {
                // 标记异常已经处理
                eventArgs.SetObserved();
                
                // 现场打印异常
                var aggregateException = eventArgs.Exception;
                Debug.LogError($"Exception type: {aggregateException.GetType()}");
                Debug.LogError(aggregateException);
            
                eventArgs.Exception.Handle(ex => {
                    Debug.LogError($"Exception type: {ex.GetType()}");
                    Debug.LogError(ex);
                    return true;
                });
            };
            
            //开始游戏（进入预加载流程）
            procedureManager.StartProcedure<ProcedurePreload>();
        }
    }
}
