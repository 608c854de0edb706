/*
 * Runs one client test session against an in-process GameServer. The constructor points the
 * persisted data path at a given folder or a fresh temp folder, starts the server on OS-chosen
 * ports with its log routed into the same list as Unity's log messages, and, unless start is
 * false, builds the launch scene against the ports the server actually bound. Tests then advance
 * frames through Step, Run and RunUntil and read state through Procedure, Log, Logged and Tip;
 * ReachLogin and Login are built on RunUntil. Dispose undoes the global client state, stops the
 * server and deletes the data folder only if this scene created it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameFramework;
using GameFramework.Procedure;
using Hall.Hotfix;
using Hall.Hotfix.Game;
using Server;
using UnityEngine;
using UnityGameFramework.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The player's launch scene against an in-process server stand-in on free ports, with a fresh data folder.
    /// Frames run on simulated time; sockets on real time.
    /// </summary>
    public sealed class ClientScene : IDisposable
    {
        public readonly GameServer Server;
        private readonly List<string> m_Log = new List<string>();
        private readonly string m_TempData;

        public ClientScene(Action<GameServerOptions> configure = null, string updatableDir = null, string dataDir = null, bool start = true)
        {
            // m_TempData is assigned only when no dataDir is passed, so Dispose deletes only
            // folders this scene made; a caller's folder survives, which lets two scenes in turn
            // share one download state.
            Application.persistentDataPath = dataDir ?? (m_TempData = Directory.CreateTempSubdirectory("client").FullName);
            // Port 0 lets the OS pick a free port; Server.GatewayPort and Server.HallPort are read
            // back after Start. configure runs after these defaults, so a test can override any of
            // them.
            GameServerOptions options = new GameServerOptions { GatewayPort = 0, HallPort = 0, RoomPortsFree = true, HeartbeatSeconds = 0, Log = AddLog };
            configure?.Invoke(options);
            Server = new GameServer(options);
            Server.Start();
            // Hooked before the launch scene is built, so lines the launch logs are captured as
            // well.
            Application.logMessageReceived += OnLog;
            if (start)
            {
                Player.LaunchScene.Build("127.0.0.1", Server.GatewayPort, Server.HallPort, updatableDir);
            }
        }

        public string Procedure
        {
            // The current procedure's class name, or null while none is current; tests compare it
            // against names such as "ProcedureLogin".
            get { return GameFrameworkEntry.GetModule<IProcedureManager>().CurrentProcedure?.GetType().Name; }
        }

        public string[] Log
        {
            // A copy taken under the same lock AddLog uses, so a caller can enumerate it while
            // lines keep arriving.
            get { lock (m_Log) { return m_Log.ToArray(); } }
        }

        public bool Logged(string part)
        {
            return Log.Any(line => line.Contains(part));
        }

        /// <summary>
        /// Steps frames of 1/30 s until the condition holds; false after the real-time limit.
        /// </summary>
        public bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            // The limit is real time from a Stopwatch, not simulated time. The condition is
            // checked before each step, so one that already holds returns true without stepping;
            // since each step sleeps at least 2 ms, a 10 s limit allows at most about 5000 frames.
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        /// <summary>
        /// Steps frames for that much simulated time.
        /// </summary>
        public void Run(float seconds)
        {
            // Summing 1/30f in float can make the frame count differ by one from seconds × 30.
            for (float t = 0; t < seconds; t += 1 / 30f)
            {
                Step();
            }
        }

        public void Step()
        {
            EngineLoop.Step(1 / 30f);
            // Gives the sockets real time between simulated frames.
            Thread.Sleep(2);
        }

        /// <summary>
        /// Text of the first open tip, or null.
        /// </summary>
        public string Tip()
        {
            // Lookup by asset name returns the first tip in group order, not the newest.
            UIForm tip = Main.GameEntry.UI.GetUIForm("Assets/Hall/Base/Prefabs/TipTextView.prefab");
            return tip == null ? null : tip.GetComponent<TipTextView>().msgText.text;
        }

        public void ReachLogin()
        {
            Assert.True(RunUntil(() => Procedure == "ProcedureLogin" && HallUNetWorkManager.Instance.NetWorkIsConnect()), "login screen with the hall connected");
        }

        public void Login()
        {
            ReachLogin();
            // ExpandButton drops clicks within its interval of the last one, which starts at time 0.
            Run(1.1f);
            Assert.True(Player.PlayerScreen.Click("VisitorLoginBtn"));
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            AddLog(condition);
        }

        private void AddLog(string line)
        {
            lock (m_Log)
            {
                m_Log.Add(line);
            }
        }

        public void Dispose()
        {
            // Disconnects all three network managers before the server is disposed, then clears
            // the event, entry and engine-loop state the next scene would otherwise inherit.
            HallUNetWorkManager.Instance.DoDisConnect();
            GameUNetWorkManager.Instance.DoDisConnect();
            GateWayUNetWorkManager.Instance.DoDisConnect();
            EventManager.Instance.Dispose();
            EntryManager.Ins.entries.Clear();
            EngineLoop.Reset();
            Application.logMessageReceived -= OnLog;
            Server.Dispose();
            if (m_TempData != null)
            {
                Directory.Delete(m_TempData, true);
            }
        }

        /// <summary>
        /// Moves a file of the build's copy aside until disposed.
        /// </summary>
        public static IDisposable Hide(string relativePath)
        {
            // The path is under AppContext.BaseDirectory; File.Move throws if the file is absent,
            // and the file stays renamed to .hidden until the returned object is disposed.
            string path = Path.Combine(AppContext.BaseDirectory, relativePath);
            File.Move(path, path + ".hidden");
            return new Restore(() => File.Move(path + ".hidden", path));
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action m_Action;

            public Restore(Action action)
            {
                m_Action = action;
            }

            public void Dispose()
            {
                m_Action();
            }
        }
    }
}
