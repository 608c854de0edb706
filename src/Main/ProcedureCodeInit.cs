/*
 * First procedure: on entering, it loads the Hall.Hotfix and Game assemblies by name and calls the
 * static parameterless Start of Hall.Hotfix.HotfixEntry by reflection.
 */
using System.Reflection;
using GameFramework.Fsm;
using GameFramework.Procedure;

namespace Main
{
    /// <summary>
    /// 代码初始化流程：加载热更程序集，交给 Hall.Hotfix.HotfixEntry 启动。
    /// </summary>
    public class ProcedureCodeInit : ProcedureBase
    {
        /// <summary>
        /// 游戏程序集，EntryManager 从中创建游戏入口。
        /// </summary>
        public static Assembly gameAssembly;

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            Assembly hotfixAssembly = Assembly.Load("Hall.Hotfix");
            // Set before HotfixEntry.Start runs, so code started there can already read
            // gameAssembly.
            gameAssembly = Assembly.Load("Game");
            hotfixAssembly.GetType("Hall.Hotfix.HotfixEntry").GetMethod("Start").Invoke(null, null);
        }
    }
}
