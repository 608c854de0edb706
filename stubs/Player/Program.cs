// Stand-in for the Unity player: starts the server stand-in, builds the launch scene, runs frames in real time and
// takes console commands (wait, click, screen, push, drop, quit).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Server;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const string Usage = "usage: Player [--host IP] [--data DIR] [--login-error N] [--room-error N] [--sit-result N] [--rooms FILE] [--updatable DIR]";

        public static int Main(string[] args)
        {
            string host = "127.0.0.1";
            string updatableDir = null;
            GameServerOptions options = new GameServerOptions { Log = Console.WriteLine };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--host": host = value; break;
                    case "--data": Application.persistentDataPath = Path.GetFullPath(value); break;
                    case "--login-error": options.LoginError = int.Parse(value); break;
                    case "--room-error": options.RoomError = long.Parse(value); break;
                    case "--sit-result": options.SitResult = byte.Parse(value); break;
                    case "--rooms": options.RoomsFile = Path.GetFullPath(value); break;
                    case "--updatable": updatableDir = Path.GetFullPath(value); break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            if (args.Length % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            using GameServer server = new GameServer(options);
            server.Start();
            LaunchScene.Build(host, server.GatewayPort, server.HallPort, updatableDir);

            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double lastFrame = 0;
            double waitUntil = 0;
            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.Step((float)(now - lastFrame));
                lastFrame = now;
                Thread.Sleep(15);
                if (now < waitUntil || !commands.TryTake(out string command))
                {
                    continue;
                }
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                switch (words[0])
                {
                    case "wait":
                        waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture);
                        break;
                    case "click":
                        if (!PlayerScreen.Click(words[1]))
                        {
                            Console.WriteLine("no active button named " + words[1]);
                        }
                        break;
                    case "screen":
                        PlayerScreen.Print(Console.Out);
                        break;
                    case "push":
                        server.Push(words[1], ushort.Parse(words[2]), ushort.Parse(words[3]), GameServer.ParseHex(words.Length > 4 ? words[4] : ""));
                        break;
                    case "drop":
                        server.Drop(words[1]);
                        break;
                    case "quit":
                        EngineLoop.Reset();
                        return 0;
                    default:
                        Console.WriteLine("commands: wait SECONDS, click NAME, screen, push ROLE MID SID [HEX], drop ROLE, quit");
                        break;
                }
            }
        }
    }
}
