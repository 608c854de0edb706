using System.Collections.Generic;

namespace Hall.Hotfix
{
    /// <summary>
    /// 图集资源定义
    /// </summary>
    public class SpriteAtlasDef
    {
        /// <summary>
        /// 图集名称 -> 图集路径
        /// </summary>
        public static Dictionary<string, string> AtlasDefs = new Dictionary<string, string>()
        {
            { "TeenPattiPokerAtlas", "Assets/Games/TeenPatti/Atlas/TeenPattiPokerAtlas.spriteatlas" },
            { "TeenPattiUIAtlas", "Assets/Games/TeenPatti/Atlas/TeenPattiUIAtlas.spriteatlas" },
        };
    }
}
