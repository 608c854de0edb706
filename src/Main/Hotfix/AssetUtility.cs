/*
 * Turns a short asset name into a full asset path by placing it in a fixed folder with a fixed
 * extension for each kind of asset. Config assets sit under the Main folder and the other kinds
 * under Hall. Where the bool parameter is used, it picks between the bytes and txt extensions. The
 * methods hold no state and call nothing but the string formatter.
 */
using GameFramework;
using UnityGameFramework.Runtime;

namespace Main.Hotfix
{
    /// <summary>
    /// 资源工具类。
    /// </summary>
    public static class AssetUtility
    {
        /// <summary>
        /// 获取配置资源。
        /// </summary>
        /// <param name="assetName">配置资源名称。</param>
        /// <param name="fromBytes">配置资源是否从二进制流中加载。</param>
        /// <returns>配置资源名称。</returns>
        public static string GetConfigAsset(string assetName, bool fromBytes)
        {
            // Example: GetConfigAsset("DefaultConfig", true) gives
            // Assets/Main/Configs/Runtime/DefaultConfig.bytes, and with false it gives the .txt
            // path.
            return Utility.Text.Format("Assets/Main/Configs/Runtime/{0}.{1}", assetName, fromBytes ? "bytes" : "txt");
        }

        /// <summary>
        /// 获取数据表资源。
        /// </summary>
        /// <param name="assetName">数据表资源名称。</param>
        /// <param name="fromBytes">数据表资源是否从二进制流中加载。</param>
        /// <returns>数据表资源名称。</returns>
        public static string GetDataTableAsset(string assetName, bool fromBytes)
        {
            // Example: GetDataTableAsset("Music", false) gives
            // Assets/Hall/Base/DataTables/Music.txt.
            return Utility.Text.Format("Assets/Hall/Base/DataTables/{0}.{1}", assetName, fromBytes ? "bytes" : "txt");
        }

        /// <summary>
        /// 获取字典资源。
        /// </summary>
        /// <param name="assetName">字典资源名称。</param>
        /// <param name="fromBytes">字典资源是否从二进制流中加载。</param>
        /// <returns>字典资源名称。</returns>
        public static string GetDictionaryAsset(string assetName, bool fromBytes)
        {
            return Utility.Text.Format("Assets/Hall/Base/Localization/{0}.{1}", assetName, "txt");
        }

        /// <summary>
        /// 获取字体资源。
        /// </summary>
        /// <param name="assetName">字体资源名称。</param>
        /// <returns>字体资源名称。</returns>
        public static string GetFontAsset(string assetName)
        {
            return Utility.Text.Format("Assets/Hall/Base/Fonts/{0}.ttf", assetName);
        }

        /// <summary>
        /// 获取场景资源。
        /// </summary>
        /// <param name="assetName">场景资源名称。</param>
        /// <returns>场景资源名称。</returns>
        public static string GetSceneAsset(string assetName)
        {
            // Example: GetSceneAsset("Menu") gives Assets/Hall/Base/Scenes/Menu.unity.
            return Utility.Text.Format("Assets/Hall/Base/Scenes/{0}.unity", assetName);
        }

        /// <summary>
        /// 获取音乐资源。
        /// </summary>
        /// <param name="assetName">音乐资源名称。</param>
        /// <returns>音乐资源名称。</returns>
        public static string GetMusicAsset(string assetName)
        {
            return Utility.Text.Format("Assets/Hall/Base/Music/{0}.mp3", assetName);
        }

        /// <summary>
        /// 获取声音资源。
        /// </summary>
        /// <param name="assetName">声音资源名称。</param>
        /// <returns>声音资源名称。</returns>
        public static string GetSoundAsset(string assetName)
        {
            return Utility.Text.Format("Assets/Hall/Base/Sounds/{0}.wav", assetName);
        }

        /// <summary>
        /// 获取实体资源。
        /// </summary>
        /// <param name="assetName">实体资源名称。</param>
        /// <returns>实体资源名称。</returns>
        public static string GetEntityAsset(string assetName)
        {
            return Utility.Text.Format("Assets/Hall/Base/Entities/{0}.prefab", assetName);
        }

        /// <summary>
        /// Returns the prefab path of a UI form; for example, Login becomes
        /// Assets/Hall/Base/UI/UIForms/Login.prefab.
        /// </summary>
        public static string GetUIFormAsset(string assetName)
        {
            return Utility.Text.Format("Assets/Hall/Base/UI/UIForms/{0}.prefab", assetName);
        }
        /// <summary>
        /// 获取界面声音资源。
        /// </summary>
        /// <param name="assetName">界面声音资源名称。</param>
        /// <returns>界面声音资源名称。</returns>
        public static string GetUISoundAsset(string assetName)
        {
            // UI sounds sit under Assets/Hall/UI, outside Base; for example, Click becomes
            // Assets/Hall/UI/UISounds/Click.wav.
            return Utility.Text.Format("Assets/Hall/UI/UISounds/{0}.wav", assetName);
        }
    }
}
