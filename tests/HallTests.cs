/*
 * Covers guest login, the privacy link, room sorting, props, the hall, loading, the gateway and
 * tips, starting from the player's launch scene. Each test builds a fresh ClientScene, with server
 * options such as a login error or a rooms file where needed, drives it with Login and RunUntil,
 * and checks the server's log lines, manager singletons, localized tip texts or open UI forms.
 * RoomsFile writes the temporary rooms list that the server options read, so a test decides which
 * games and rooms exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameFramework.Event;
using Hall.Hotfix;
using Hall.Hotfix.Game;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Guest login, privacy link, room list, props, hall, loading, gateway and tips, from the player's scene.
    /// </summary>
    public class HallTests
    {
        [Fact]
        public void GuestLoginFillsUserDataStartsManagersAndLeavesLogin()
        {
            using ClientScene scene = new ClientScene();
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure != "ProcedureLogin"));
            // The login request must carry the platform, kind 1, empty a and b fields and this
            // machine's code.
            Assert.Contains($"[hall] recv 20/3 platform={Utils.GetPlatformID()} kind=1 a=\"\" b=\"\" machine=\"{Utils.GetMachineCode()}\"", scene.Log);
            UserData user = SingleMono<UserDataManager>.Instance.UserData;
            string sent = scene.Log.First(line => line.StartsWith("[hall] send 20/6"));
            // The trailing space stops a user id from matching as the prefix of a longer one, such
            // as 12 inside 123.
            Assert.Contains($"user={user.UserId} ", sent);
            Assert.Contains($"account=\"{user.Account}\" nick=\"{user.NickName}\" password=\"{user.Password}\"", sent);
            // Every game 2 room the server lists must reach the client's room list.
            Assert.Equal(scene.Server.Rooms.Count(room => room.GameId == 2), SingleMono<RoomInfoManager>.Instance.GetRoomInfoByGameId(2).Count);
        }

        [Fact]
        public void LoginErrorAndTooFastClicksShowTheirTips()
        {
            using ClientScene scene = new ClientScene(options => options.LoginError = 5);
            scene.Login();
            // Login has just clicked; this second click comes before any frame passes, inside the
            // button's interval.
            Assert.True(Player.PlayerScreen.Click("VisitorLoginBtn"));
            List<string> tips = new List<string>();
            Assert.True(scene.RunUntil(() =>
            {
                string tip = scene.Tip();
                if (tip != null && !tips.Contains(tip))
                {
                    tips.Add(tip);
                }
                return tips.Count == 2;
            }));
            // The refusal of the too-fast click is expected before the tip for the server's error
            // reply to the first click; tips are kept in order of first appearance.
            Assert.Equal(new[] { Main.GameEntry.Localization.GetString("CLICKTOOFAST"), Main.GameEntry.Localization.GetString("error_code_5") }, tips);
            Assert.Equal("ProcedureLogin", scene.Procedure);
        }

        [Fact]
        public void PrivacyButtonOpensThePrivacyPage()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            Assert.True(Player.PlayerScreen.Click("PrivacyBtn"));
            Assert.Contains(scene.Log, line => line.StartsWith("OpenURL https://") && line.EndsWith("/privacy"));
        }

        [Fact]
        public void RoomsAreSortedByLevelAndTheFirstRoomStartsTheGame()
        {
            string[] names = { "高级场", "中级场", "低级场", "初级场" };
            using ClientScene scene = new ClientScene(options => options.RoomsFile = RoomsFile(names.Select((name, i) => (2, name, 9201 + i))));
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame" && scene.Logged("[room] recv 1/3")));
            List<RoomInfo> rooms = SingleMono<RoomInfoManager>.Instance.GetRoomInfoByGameId(2);
            // Expected order is entries 2, 3, 1, 0 of names, and the room joined is the first
            // after sorting.
            Assert.Equal(new[] { names[2], names[3], names[1], names[0] }, rooms.Select(room => room.ServerName));
            Assert.Contains(scene.Log, line => line.StartsWith("[room] accept") && line.EndsWith("on port " + rooms[0].ServerPort));
        }

        [Fact]
        public void PropsMessageSetsTheCountAndFiresTheChange()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            List<int> changed = new List<int>();
            Main.GameEntry.Event.Subscribe(UserPropChangeEventArgs.EventId, (sender, e) => changed.Add(((UserPropChangeEventArgs)e).PropId));
            scene.Login();
            Assert.True(scene.RunUntil(() => changed.Count > 0));
            // Reads the prop id and count from the server's first 21/0 line; the event must have
            // fired once for that id, and the stored count must match.
            Match sent = Regex.Match(scene.Log.First(line => line.StartsWith("[hall] send 21/0")), @"prop=(\d+) count=(\d+)");
            int propId = int.Parse(sent.Groups[1].Value);
            Assert.Equal(new[] { propId }, changed);
            Assert.Equal(long.Parse(sent.Groups[2].Value), SingleMono<PersonalInfoManager>.Instance.GetPropNumById(propId));
        }

        [Fact]
        public void HallWaitsWithoutGameTwoLeavesOnAccountOfflineAndLoadsAPushedRoom()
        {
            using ClientScene scene = new ClientScene(options => options.RoomsFile = RoomsFile(new[] { (5, "低级场", 9301) }));
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureHall"));
            scene.Run(2);
            Assert.Equal("ProcedureHall", scene.Procedure);

            // An empty 20/8 from the hall returns to login, clears the user data and closes the
            // hall connection.
            scene.Server.Push(GameServer.Hall, 20, 8, Array.Empty<byte>());
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureLogin"));
            Assert.Null(SingleMono<UserDataManager>.Instance.UserData);
            Assert.True(scene.RunUntil(() => scene.Logged("[hall] close")));

            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureHall"));
            RoomEntry room = scene.Server.Rooms[0];
            // A payload starting with game id 2 and the server's first room address and port;
            // pushing it as 20/5 must move the client on to ProcedureLoading.
            byte[] gameTwo = new PayloadWriter().UInt16(2).Text(room.Address).UInt16((ushort)room.Port).Int32(0).Int32(0)
                .Text("低级场").Text("").Int32(1).Int32(2).ToArray();
            scene.Server.Push(GameServer.Hall, 20, 5, gameTwo);
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureLoading"));
        }

        [Fact]
        public void LoadingCachesTheEntryPreloadsItsAssetsAndRejectsAnEmptyName()
        {
            using ClientScene scene = new ClientScene();
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame" && scene.Logged("[room] recv 101/1")));
            IGameEntry entry = EntryManager.Ins.GetEntry("TeenPatti");
            Assert.Equal(typeof(Game.TeenPattiEntry), entry.GetType());

            // The empty 301/6 from the room leads back to login, so the second login loads
            // TeenPatti again.
            scene.Server.Push(GameServer.Room, 301, 6, Array.Empty<byte>());
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureLogin"));
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame"));
            // The second load must return the same entry instance.
            Assert.Same(entry, EntryManager.Ins.GetEntry("TeenPatti"));
            Assert.Throws<ArgumentException>(() => EntryManager.Ins.GetEntry(""));
        }

        [Fact]
        public void MissingGameAssetIsLoggedAndTheGameStillStarts()
        {
            // The atlas is hidden before the scene starts; using blocks dispose in reverse, so the
            // scene is torn down before the file is restored.
            using (ClientScene.Hide(SpriteAtlasDef.AtlasDefs["TeenPattiUIAtlas"]))
            using (ClientScene scene = new ClientScene())
            {
                scene.Login();
                Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame"));
                Assert.True(scene.Logged("TeenPattiUIAtlas.spriteatlas load error"));
            }
        }

        [Fact]
        public void GatewaySetsTheHallAddressAndConnectsTheHall()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            // Overwrites the hall address with one that cannot serve; the second hall accept and
            // the restored values prove that running the gateway again set them from its reply.
            GameConfig.HallIp = "0.0.0.0";
            GameConfig.HallPort = 0;
            GateWayUNetWorkManager.Instance.InitManager();
            Assert.True(scene.RunUntil(() => scene.Log.Count(line => line.StartsWith("[hall] accept")) == 2));
            Assert.Contains($"[gateway] recv 1/2 machine=\"{Utils.GetMachineCode()}\"", scene.Log);
            Assert.Equal("127.0.0.1", GameConfig.HallIp);
            Assert.Equal(scene.Server.HallPort, GameConfig.HallPort);
        }

        [Fact]
        public void TipsOpenOneAtATimeFloatUpAndClose()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            // All three tips are requested at once and must open one after another.
            string[] texts = { "first", "second", "third" };
            foreach (string text in texts)
            {
                SingleMono<TipsManager>.Instance.ShowTips(text);
            }
            List<(string Text, float Time)> opened = new List<(string, float)>();
            float highest = 0;
            Assert.True(scene.RunUntil(() =>
            {
                foreach (UnityGameFramework.Runtime.UIForm form in Main.GameEntry.UI.GetAllLoadedUIForms().Where(f => f.UIFormAssetName.EndsWith("TipTextView.prefab")))
                {
                    string text = form.GetComponent<TipTextView>().msgText.text;
                    if (!opened.Any(o => o.Text == text))
                    {
                        // Time.time is simulated time, so the gaps below count frames, not real
                        // delays.
                        opened.Add((text, Time.time));
                    }
                    highest = Math.Max(highest, form.transform.localPosition.y);
                }
                return opened.Count == texts.Length && Main.GameEntry.UI.GetUIForm("Assets/Hall/Base/Prefabs/TipTextView.prefab") == null;
            }));
            Assert.Equal(texts, opened.Select(o => o.Text));
            // Skip(1).Zip pairs each tip with the one before it, giving (second, first) and
            // (third, second); each gap must be 0.19 to 0.3 s.
            Assert.All(opened.Skip(1).Zip(opened), pair => Assert.InRange(pair.First.Time - pair.Second.Time, 0.19f, 0.3f));
            // Precision 1 compares both values rounded to one decimal place, so the highest tip
            // must reach about y = 200.
            Assert.Equal(200, highest, 1);
        }

        /// <summary>
        /// A rooms file of the server stand-in's format.
        /// </summary>
        internal static string RoomsFile(IEnumerable<(int GameId, string Name, int Port)> rooms)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, rooms.Select(room => $"{room.GameId}\t{room.Name}\t127.0.0.1\t{room.Port}\t0\t0\t-\t1\t2"));
            return path;
        }
    }
}
