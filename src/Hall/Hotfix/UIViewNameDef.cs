namespace Hall.Hotfix
{
    /// <summary>
    /// 视图资源定义
    /// </summary>
    public class UIViewNameDef
    {
        /// <summary>
        /// 登录界面
        /// </summary>
        public static string Login = "Assets/Hall/Login/Prefabs/LoginView.prefab";


        //加载过场界面
        public static string Loading = "Assets/Hall/Loading/Prefabs/LoadingView.prefab";




    }
}
