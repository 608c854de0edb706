// Stand-in for the game's gateway, hall and room servers: runs them alone, logging to the
// console, until stdin closes or Ctrl+C.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new GameServerOptions { Log = Console.WriteLine };
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string flag = args[i];
                    string Next() => i + 1 < args.Length ? args[++i] : throw new FormatException($"{flag} needs a value");
                    switch (flag)
                    {
                        case "--gateway-port": options.GatewayPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--hall-port": options.HallPort = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--rooms": options.RoomsFile = Next(); break;
                        case "--room-ports-free": options.RoomPortsFree = true; break;
                        case "--login-error": options.LoginError = ushort.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--room-error": options.RoomError = long.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--sit-result": options.SitResult = byte.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--heartbeat": options.HeartbeatSeconds = double.Parse(Next(), CultureInfo.InvariantCulture); break;
                        default: throw new FormatException($"unknown option {flag}");
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Server [--gateway-port N] [--hall-port N] [--rooms FILE] [--room-ports-free] " +
                    "[--login-error N] [--room-error N] [--sit-result N] [--heartbeat SECONDS]");
                return 2;
            }

            using var server = Start(options);
            if (server == null)
            {
                return 1;
            }
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            var stdin = new Thread(() =>
            {
                while (Console.ReadLine() != null)
                {
                }
                done.Set();
            });
            stdin.IsBackground = true;
            stdin.Start();
            done.Wait();
            return 0;
        }

        private static GameServer Start(GameServerOptions options)
        {
            GameServer server = null;
            try
            {
                server = new GameServer(options);
                server.Start();
                return server;
            }
            catch (Exception e) when (e is FormatException || e is IOException || e is SocketException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine($"{e.GetType().Name}: {e.Message}");
                server?.Dispose();
                return null;
            }
        }
    }
}
