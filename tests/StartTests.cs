/*
 * Launches the client in a ClientScene for each test and follows it from start through preload to
 * the login screen. Other cases hide a file before launch (the metadata library or the default
 * config) or seed the saved language, then check what the launch logs and where it stops. Hide
 * wraps the scene, so the file is back once the test ends.
 */
using System;
using System.IO;
using GameFramework.Localization;
using Hall.Hotfix;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Start, preload and login screen, through the player's launch scene.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartLoadsMetadataDestroysDialogAndReachesLogin()
        {
            using ClientScene scene = new ClientScene();
            // By preload the launch dialog is gone and the atlas binding is on the game entry.
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedurePreload"));
            Assert.True(GameObject.Find("Launch Dialog") == null);
            Assert.NotNull(Main.GameEntry.Instance.GetComponent<SpriteAtlasBinding>());
            scene.ReachLogin();
        }

        [Fact]
        public void MissingMetadataFileIsLoggedAndTheHotfixStillStarts()
        {
            using (ClientScene.Hide("Assets/StreamingAssets/Main.dll.bytes"))
            using (ClientScene scene = new ClientScene())
            {
                Assert.True(scene.RunUntil(() => scene.Logged("Main.dll")));
                scene.ReachLogin();
                Assert.True(GameObject.Find("Launch Dialog") == null);
            }
        }

        [Fact]
        public void SavedLanguagePicksTheDictionaryLanguage()
        {
            // A saved Traditional Chinese gives Simplified Chinese, and an unspecified saved
            // language gives English.
            foreach ((Language saved, Language expected) in new[] { (Language.ChineseTraditional, Language.ChineseSimplified), (Language.Unspecified, Language.English) })
            {
                using ClientScene scene = new ClientScene(start: false);
                PlayerPrefs.SetInt("GameLanguage", (int)saved);
                Player.LaunchScene.Build("127.0.0.1", scene.Server.GatewayPort, scene.Server.HallPort, null);
                scene.ReachLogin();
                Assert.Equal(expected, Main.GameEntry.Localization.Language);
                // The key resolves to a dictionary string instead of coming back as itself.
                Assert.DoesNotContain("NetWorkConnectFailed", Main.GameEntry.Localization.GetString("NetWorkConnectFailed"));
            }
        }

        [Fact]
        public void ConfigThatFailsToLoadIsLoggedAndHoldsPreload()
        {
            using (ClientScene.Hide("Assets/Main/Configs/Runtime/DefaultConfig.txt"))
            using (ClientScene scene = new ClientScene())
            {
                Assert.True(scene.RunUntil(() => scene.Logged("Can not load config")));
                // A further second still leaves the client in preload.
                scene.Run(1);
                Assert.Equal("ProcedurePreload", scene.Procedure);
            }
        }

        [Fact]
        public void LoginScreenShowsLoginViewWithTheHallConnected()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            Assert.True(scene.RunUntil(() => scene.Logged("[hall] accept")));
            StringWriter screen = new StringWriter();
            Player.PlayerScreen.Print(screen);
            Assert.Contains("procedure: ProcedureLogin", screen.ToString());
            Assert.Contains(UIViewNameDef.Login + " group=Default", screen.ToString());
            Assert.Equal("Default", Main.GameEntry.UI.GetUIForm(UIViewNameDef.Login).UIGroup.Name);
        }
    }
}
