using Hall.Hotfix;
using Hall.Hotfix.Game;

namespace Game
{
    /// <summary>
    /// TeenPatti 游戏入口（游戏 2）：主界面与两个图集。
    /// </summary>
    public class TeenPattiEntry : AbstractGameEntry
    {
        private const string MainViewPath = "Assets/Games/TeenPatti/Prefabs/TeenPattiView.prefab";

        public TeenPattiEntry()
        {
            GameId = 2;
        }

        /// <summary>
        /// Leave releases the model, and the entry is cached, so each start takes a new one.
        /// </summary>
        public override void Start(object data)
        {
            gameModel = new TeenPattiModel();
            base.Start(data);
        }

        public override string[] GetAssets()
        {
            return new[] { SpriteAtlasDef.AtlasDefs["TeenPattiPokerAtlas"], SpriteAtlasDef.AtlasDefs["TeenPattiUIAtlas"] };
        }

        public override string GetViewPath()
        {
            return MainViewPath;
        }

        public override string[] GetAllViewPaths()
        {
            return new[] { MainViewPath };
        }
    }

    /// <summary>
    /// TeenPatti 房间协议：沿用 GameModel。
    /// </summary>
    public class TeenPattiModel : GameModel
    {
    }
}
