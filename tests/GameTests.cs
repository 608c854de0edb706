/*
 * Covers the TeenPatti room connection and the hall and room sockets. Each test builds a
 * ClientScene, logs in or reaches login, and steps frames until the server's log shows given
 * traffic; log lines of the form "[room] recv mid/sid ..." serve as the record of protocol
 * messages. Server.Push injects a message from the hall or room role and Server.Drop cuts that
 * connection, after which tests check procedures, tips, reconnect events and the order of logged
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Hall.Hotfix;
using Server;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's room connection and its ways back to login, and the sockets under it.
    /// </summary>
    public class GameTests
    {
        private const string GameView = "Assets/Games/TeenPatti/Prefabs/TeenPattiView.prefab";

        [Fact]
        public void GameSlidesLoadingOpensItsViewAndLogsIntoTheRoom()
        {
            using ClientScene scene = new ClientScene();
            scene.Login();
            // Highest slider value seen while the loading form is open in ProcedureGame; the range
            // check below asserts the bar was seen part filled, neither empty nor full.
            float slid = 0;
            Assert.True(scene.RunUntil(() =>
            {
                UnityGameFramework.Runtime.UIForm loading = Main.GameEntry.UI.GetUIForm(UIViewNameDef.Loading);
                if (loading != null && scene.Procedure == "ProcedureGame")
                {
                    slid = Math.Max(slid, loading.GetComponentsInChildren<Slider>(false)[0].value);
                }
                // Ends only once the room info has arrived and the loading form has closed.
                return scene.Logged("[room] recv 101/1") && loading == null;
            }));
            Assert.InRange(slid, 0.01f, 0.99f);
            Assert.Equal("Game", Main.GameEntry.UI.GetUIForm(GameView).UIGroup.Name);
            RoomInfo room = SingleMono<RoomInfoManager>.Instance.GetRoomInfoByGameId(2)[0];
            // The room accepted must be the first listed for game 2, matched by its port.
            Assert.Contains(scene.Log, line => line.StartsWith("[room] accept") && line.EndsWith("on port " + room.ServerPort));
            UserData user = SingleMono<UserDataManager>.Instance.UserData;
            string[] log = scene.Log;
            // IndexOf and FindIndex give -1 for a missing line, so the chain below fails if any
            // message is absent. It requires login request, login finished, auto-sit request, sit
            // result 0 and room info in that order.
            int login = Array.IndexOf(log, $"[room] recv 1/3 a=1 b=1 user={user.UserId} password=\"{user.Password}\" machine=\"{Utils.GetMachineCode()}\"");
            int finished = Array.FindIndex(log, line => line.StartsWith("[room] send 1/102"));
            int sit = Array.IndexOf(log, "[room] recv 301/4 auto sit");
            int seated = Array.IndexOf(log, "[room] send 301/4 result=0");
            int info = Array.FindIndex(log, line => line.StartsWith("[room] recv 101/1"));
            Assert.True(login >= 0 && login < finished && finished < sit && sit < seated && seated < info);
        }

        [Fact]
        public void RoomErrorSitFailureKickAndOfflineLeadBackToLogin()
        {
            // Each case is server options plus an optional empty-bodied push from a role; the
            // first two set a room error code of 7 and a sit result of 1, the last two push 301/6
            // from the room and 20/8 from the hall.
            List<(Action<GameServerOptions> Options, string Role, ushort Mid, ushort Sid)> cases = new List<(Action<GameServerOptions>, string, ushort, ushort)>
            {
                (options => options.RoomError = 7, null, 0, 0),
                (options => options.SitResult = 1, null, 0, 0),
                (null, GameServer.Room, 301, 6),
                (null, GameServer.Hall, 20, 8),
            };
            foreach ((Action<GameServerOptions> options, string role, ushort mid, ushort sid) in cases)
            {
                using ClientScene scene = new ClientScene(options);
                List<string> tips = new List<string>();
                scene.Login();
                // && binds tighter than ||, so this waits for the room's 1/101 reply, or for its
                // 301/4 reply plus, in the push cases, the room info 101/1, which comes before the
                // push is sent.
                Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureGame" && (scene.Logged("[room] send 1/101") || scene.Logged("[room] send 301/4") && (role == null || scene.Logged("[room] recv 101/1")))));
                if (role != null)
                {
                    scene.Server.Push(role, mid, sid, Array.Empty<byte>());
                }
                Assert.True(scene.RunUntil(() =>
                {
                    if (scene.Tip() != null && !tips.Contains(scene.Tip()))
                    {
                        tips.Add(scene.Tip());
                    }
                    // Holds at once when the room never sent 1/101; only the error-code case must
                    // show the error_code_7 tip before returning to login.
                    bool errorShown = !scene.Logged("[room] send 1/101") || tips.Contains(Main.GameEntry.Localization.GetString("error_code_7"));
                    return errorShown && scene.Procedure == "ProcedureLogin" && scene.Logged("[room] close") && scene.Logged("[hall] close");
                }));
                Assert.Null(SingleMono<UserDataManager>.Instance.UserData);
                if (mid == 20)
                {
                    // Only the 20/8 case checks that no line starts with a dotted type name ending
                    // in Exception, such as "System.InvalidOperationException: ...".
                    Assert.DoesNotContain(scene.Log, line => Regex.IsMatch(line, @"^[\w.]+Exception\b"));
                }
            }
        }

        [Fact]
        public void DroppedRoomServerLeavesTheGameWithATipOnceRetriesAreSpent()
        {
            using ClientScene scene = new ClientScene();
            int reconnects = 0;
            scene.ReachLogin();
            Main.GameEntry.Event.Subscribe(UNetWorkReConnectionEventArgs.EventId, (sender, e) => reconnects++);
            scene.Login();
            Assert.True(scene.RunUntil(() => scene.Logged("[room] recv 101/1")));
            scene.Server.Drop(GameServer.Room);
            Assert.True(scene.RunUntil(() => scene.Tip() == Main.GameEntry.Localization.GetString("NetWorkConnectFailed")));
            // By the time the failure tip shows, exactly the configured number of reconnect
            // attempts has been announced.
            Assert.Equal(GameUNetWorkManager.Instance.MaxReConnectTimes, reconnects);
            Assert.True(scene.RunUntil(() => scene.Procedure == "ProcedureLogin"));
        }

        [Fact]
        public void HeartbeatsAreAnsweredAndAnExceptionMessageReconnects()
        {
            using ClientScene scene = new ClientScene(options => options.HeartbeatSeconds = 0.2);
            List<string> reconnected = new List<string>();
            scene.ReachLogin();
            Main.GameEntry.Event.Subscribe(UNetWorkReConnectionEventArgs.EventId, (sender, e) => reconnected.Add(((UNetWorkReConnectionEventArgs)e).NetName));
            Assert.True(scene.RunUntil(() => scene.Logged("[hall] recv 0/1 heartbeat reply len=2")));
            // Each reconnect that succeeds starts the count of retries again.
            for (int i = 1; i <= HallUNetWorkManager.Instance.MaxReConnectTimes + 1; i++)
            {
                scene.Server.Push(GameServer.Hall, 0, 2, Array.Empty<byte>());
                Assert.True(scene.RunUntil(() => reconnected.Count == i && scene.Log.Count(line => line.StartsWith("[hall] accept")) == i + 1 && HallUNetWorkManager.Instance.NetWorkIsConnect()));
            }
            Assert.All(reconnected, name => Assert.Equal(USocketNameDef.Hall, name));
        }

        [Fact]
        public void IdleTimeoutReconnectsAndTheNewConnectionWatchesFromZero()
        {
            using ClientScene scene = new ClientScene();
            scene.ReachLogin();
            // Puts the hall connection 5 s short of the idle limit, so the timeout trips within
            // about 5 simulated seconds.
            HallUNetWorkManager.Instance.m_DisHeartBeatTime = BaseUNetWorkManager.MAX_DIS_HEARTBEAT_TIME - 5;
            Assert.True(scene.RunUntil(() => scene.Logged("heart timeout disconnect") && scene.Log.Count(line => line.StartsWith("[hall] accept")) == 2 && HallUNetWorkManager.Instance.NetWorkIsConnect()));
            // Six more seconds exceed the 5 s that remained; a second timeout line would mean the
            // new connection inherited the old idle time.
            scene.Run(6);
            Assert.Single(scene.Log, line => line.Contains("heart timeout disconnect"));
        }

        [Fact]
        public void DroppedHallGivesUpAfterThreeReconnectsAndSendStartsAnother()
        {
            using ClientScene scene = new ClientScene();
            int reconnects = 0;
            List<string> lost = new List<string>();
            scene.ReachLogin();
            Main.GameEntry.Event.Subscribe(UNetWorkReConnectionEventArgs.EventId, (sender, e) => reconnects++);
            Main.GameEntry.Event.Subscribe(DisNetWorkEventArgs.EventId, (sender, e) => lost.Add(((DisNetWorkEventArgs)e).NetName));
            scene.Server.Drop(GameServer.Hall);
            Assert.True(scene.RunUntil(() => scene.Tip() == Main.GameEntry.Localization.GetString("NetWorkConnectFailed")));
            Assert.Equal(HallUNetWorkManager.Instance.MaxReConnectTimes, reconnects);
            // Retries do not raise further disconnect events: one Hall entry is expected in all.
            Assert.Equal(new[] { USocketNameDef.Hall }, lost);

            // Sending with the hall given up logs an exception and must start one reconnect beyond
            // the limit.
            HallUNetWorkManager.Instance.Send(Main.CSBuffer.New());
            Assert.True(scene.Logged("send msg exception"));
            Assert.True(scene.RunUntil(() => reconnects == HallUNetWorkManager.Instance.MaxReConnectTimes + 1));
        }
    }
}
