// Stand-in for the game's gateway, hall and room servers: loopback listeners that answer the
// client's messages in the order its readers expect and log every message received and sent.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public sealed class GameServerOptions
    {
        public int GatewayPort { get; set; } = 8901;      // 0 picks a free port
        public int HallPort { get; set; } = 9001;         // 0 picks a free port
        public string RoomsFile { get; set; }             // null: rooms.txt next to the executable
        public bool RoomPortsFree { get; set; }           // each room server on a free port, sent as such in 20/5
        public int? LoginError { get; set; }              // answer 20/3 with 20/3 uint16 error
        public long? RoomError { get; set; }              // answer 1/3 with 1/101 int64 error
        public byte SitResult { get; set; }               // result byte of 301/4
        public double HeartbeatSeconds { get; set; } = 3; // 0/1 to every client; <= 0 turns it off
        public Action<string> Log { get; set; }
    }

    public sealed class GameServer : IDisposable
    {
        public const string Gateway = "gateway", Hall = "hall", Room = "room";

        private readonly GameServerOptions m_Options;
        private readonly List<RoomEntry> m_Rooms;
        private readonly object m_Lock = new object();
        private readonly object m_LogLock = new object();
        private readonly List<(string Role, TcpListener Listener)> m_Listeners = new List<(string, TcpListener)>();
        private readonly List<Connection> m_Connections = new List<Connection>();
        private readonly CancellationTokenSource m_Cts = new CancellationTokenSource();
        private Timer m_Heartbeat;
        private int m_LastUserId = 1000;
        private bool m_Stopped;

        public GameServer(GameServerOptions options)
        {
            m_Options = options ?? new GameServerOptions();
            m_Rooms = RoomEntry.Load(m_Options.RoomsFile ?? Path.Combine(AppContext.BaseDirectory, "rooms.txt"));
        }

        public int GatewayPort { get; private set; }
        public int HallPort { get; private set; }
        public IReadOnlyList<RoomEntry> Rooms => m_Rooms; // file order; Port is the port listened on

        /// <summary>
        /// Listens on 127.0.0.1: one room server per distinct room port, then hall, then gateway. If a port is
        /// taken it closes what it opened and throws the SocketException.
        /// </summary>
        public void Start()
        {
            try
            {
                foreach (int filePort in m_Rooms.Select(r => r.FilePort).Distinct().ToList())
                {
                    List<RoomEntry> rooms = m_Rooms.Where(r => r.FilePort == filePort).ToList();
                    int port = Listen(Room, m_Options.RoomPortsFree ? 0 : filePort, " rooms=" + string.Join(",", rooms.Select(r => r.Name)));
                    rooms.ForEach(r => r.Port = port);
                }
                HallPort = Listen(Hall, m_Options.HallPort, string.Empty);
                GatewayPort = Listen(Gateway, m_Options.GatewayPort, string.Empty);
            }
            catch (Exception)
            {
                Stop();
                throw;
            }
            var period = m_Options.HeartbeatSeconds > 0 ? TimeSpan.FromSeconds(m_Options.HeartbeatSeconds) : Timeout.InfiniteTimeSpan;
            m_Heartbeat = new Timer(_ => Snapshot(null).ForEach(c => Send(c, 0, 1, Array.Empty<byte>(), "heartbeat")), null, period, period);
        }

        public void Stop()
        {
            lock (m_Lock)
            {
                if (m_Stopped)
                {
                    return;
                }
                m_Stopped = true;
            }
            m_Heartbeat?.Dispose();
            m_Cts.Cancel();
            Array.ForEach(new[] { Gateway, Hall, Room }, role => CloseRole(role, "server stopped"));
            Log("[server] stopped");
        }

        public void Dispose() => Stop();

        /// <summary>Sends a raw message to every connected client of the role; returns how many got it.</summary>
        public int Push(string role, ushort mid, ushort sid, byte[] payload)
        {
            CheckRole(role);
            payload = payload ?? Array.Empty<byte>();
            List<Connection> clients = Snapshot(role);
            clients.ForEach(c => Send(c, mid, sid, payload, $"len={payload.Length} (push)"));
            return clients.Count;
        }

        /// <summary>Closes the role's connections and stops listening for it.</summary>
        public void Drop(string role)
        {
            CheckRole(role);
            Log($"[{role}] drop");
            CloseRole(role, "dropped");
        }

        /// <summary>Hex for the player's push command; whitespace is ignored, empty or null gives no bytes.</summary>
        public static byte[] ParseHex(string hex)
        {
            return Convert.FromHexString(new string((hex ?? string.Empty).Where(ch => !char.IsWhiteSpace(ch)).ToArray()));
        }

        private int Listen(string role, int port, string note)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            lock (m_Lock)
            {
                m_Listeners.Add((role, listener));
            }
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Log($"[{role}] listening on 127.0.0.1:{port}{note}");
            _ = AcceptLoop(role, listener, port);
            return port;
        }

        private async Task AcceptLoop(string role, TcpListener listener, int port)
        {
            while (true)
            {
                TcpClient client;
                Connection c;
                try
                {
                    client = await listener.AcceptTcpClientAsync(m_Cts.Token);
                }
                catch (Exception)
                {
                    return; // listener stopped by Stop or Drop
                }
                try
                {
                    c = new Connection(role, client);
                }
                catch (Exception e)
                {
                    Log($"[{role}] accept failed: {e.Message}");
                    client.Dispose();
                    continue;
                }
                lock (m_Lock)
                {
                    if (!m_Listeners.Any(l => l.Listener == listener))
                    {
                        client.Dispose();
                        return;
                    }
                    m_Connections.Add(c);
                }
                Log($"[{role}] accept {c.Name} on port {port}");
                _ = ReceiveLoop(c);
            }
        }

        /// <summary>Reads frames (int32 length, uint16 mid, uint16 sid, payload), keeping partial ones for the next read.</summary>
        private async Task ReceiveLoop(Connection c)
        {
            string reason = "closed by client";
            try
            {
                byte[] data = new byte[4096];
                int count = 0;
                while (!c.Closed)
                {
                    if (count == data.Length)
                    {
                        Array.Resize(ref data, data.Length * 2);
                    }
                    int n = await c.Stream.ReadAsync(data.AsMemory(count), m_Cts.Token);
                    if (n == 0)
                    {
                        break;
                    }
                    count += n;
                    int offset = 0;
                    while (!c.Closed && count - offset >= 8)
                    {
                        int len = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(offset));
                        if (len < 0 || len > (1 << 20))
                        {
                            throw new InvalidDataException($"bad frame length {len}");
                        }
                        if (count - offset < 8 + len)
                        {
                            break;
                        }
                        ushort mid = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset + 4));
                        ushort sid = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(offset + 6));
                        byte[] payload = data.AsSpan(offset + 8, len).ToArray();
                        offset += 8 + len;
                        Handle(c, mid, sid, payload);
                    }
                    Buffer.BlockCopy(data, offset, data, 0, count - offset);
                    count -= offset;
                }
            }
            catch (Exception) when (c.Closed || m_Cts.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                reason = $"{e.GetType().Name}: {e.Message}";
            }
            Close(c, reason);
        }

        private void Handle(Connection c, ushort mid, ushort sid, byte[] payload)
        {
            var r = new PayloadReader(payload);
            string p = $"[{c.Role}] recv {mid}/{sid}";
            switch ((c.Role, mid, sid))
            {
                case (_, 0, 1):
                    Log($"{p} heartbeat reply len={payload.Length}");
                    break;
                case (Gateway, 1, 2):
                    Log($"{p} machine=\"{r.Fixed(200)}\"");
                    Send(c, 1, 2, new PayloadWriter().UInt16((ushort)HallPort).Raw(new byte[] { 127, 0, 0, 1 }).ToArray(), $"hallPort={HallPort} ip=127.0.0.1");
                    break;
                case (Hall, 20, 3):
                    Log($"{p} platform={r.Byte()} kind={r.Byte()} a=\"{r.Fixed(64)}\" b=\"{r.Fixed(66)}\" machine=\"{r.Fixed(200)}\"");
                    Login(c);
                    break;
                case (Hall, 26, 5):
                case (Room, 301, 5):
                    Log($"{p} one-shot len={payload.Length}");
                    break;
                case (Room, 1, 3):
                    Log($"{p} a={r.Int32()} b={r.Int32()} user={r.Int32()} password=\"{r.Fixed(66)}\" machine=\"{r.Fixed(200)}\"");
                    if (m_Options.RoomError is long error)
                    {
                        Send(c, 1, 101, new PayloadWriter().Int64(error).ToArray(), $"error={error}");
                    }
                    else
                    {
                        Send(c, 1, 102, Array.Empty<byte>(), "login finished");
                    }
                    break;
                case (Room, 301, 4):
                    Log($"{p} auto sit");
                    Send(c, 301, 4, new[] { m_Options.SitResult }, $"result={m_Options.SitResult}");
                    break;
                case (Room, 101, 1):
                    Log($"{p} game info len={payload.Length}");
                    Send(c, 101, 101, Array.Empty<byte>(), "scene");
                    break;
                case (Room, 2, 4):
                    Log($"{p} leave");
                    Close(c, "leave");
                    break;
                default:
                    Log($"{p} len={payload.Length} hex={Convert.ToHexString(payload, 0, Math.Min(payload.Length, 32))} (unknown)");
                    break;
            }
        }

        private void Login(Connection c)
        {
            if (m_Options.LoginError is int error)
            {
                Send(c, 20, 3, new PayloadWriter().UInt16((ushort)error).ToArray(), $"error={(ushort)error}");
                return;
            }
            int id = Interlocked.Increment(ref m_LastUserId);
            string account = "guest" + id, nick = "Guest" + id, password = "pw" + id;
            // Field order of UserDataManager.InitData.
            byte[] user = new PayloadWriter().Int32(id).Byte(0).Byte(0).Text(account).Text(nick).Text(password).Text(string.Empty)
                .Bool(false).Int32(0).Byte(1).Bool(false).Text(string.Empty).Int32(0).Int32(0).Bool(false).Int32(0).ToArray();
            Send(c, 20, 6, user, $"user={id} sex=0 header=0 account=\"{account}\" nick=\"{nick}\" password=\"{password}\" headerExt=\"\" " +
                "firstRecharge=false signLeft=0 signDay=1 todaySign=false phone=\"\" city=0 alms=0 business=false up=0");
            foreach (RoomEntry room in m_Rooms)
            {
                // Field order of RoomInfoManager.SCRoomInfoCallBack.
                byte[] info = new PayloadWriter().UInt16((ushort)room.GameId).Text(room.Address).UInt16((ushort)room.Port)
                    .Int32(room.LessGold).Int32(room.OnlineCount).Text(room.Name).Text(room.Description)
                    .Int32(room.CellScore).Int32(room.MaxScore).ToArray();
                Send(c, 20, 5, info, $"game={room.GameId} addr={room.Address} port={room.Port} lessGold={room.LessGold} " +
                    $"online={room.OnlineCount} name=\"{room.Name}\" desc=\"{room.Description}\" cell={room.CellScore} max={room.MaxScore}");
            }
            Send(c, 21, 0, new PayloadWriter().Int32(0).Int32(1).Int64(100000).ToArray(), "a=0 prop=1 count=100000");
        }

        /// <summary>Logs first, so a log line is never later than the reply it describes.</summary>
        private void Send(Connection c, ushort mid, ushort sid, byte[] payload, string fields)
        {
            if (c.Closed)
            {
                return;
            }
            Log($"[{c.Role}] send {mid}/{sid} {fields}");
            try
            {
                lock (c)
                {
                    c.Stream.Write(PayloadWriter.Frame(mid, sid, payload));
                }
            }
            catch (Exception e)
            {
                Close(c, "write failed: " + e.Message);
            }
        }

        private void Close(Connection c, string reason)
        {
            lock (m_Lock)
            {
                m_Connections.Remove(c);
            }
            if (Interlocked.Exchange(ref c.ClosedFlag, 1) == 0)
            {
                Log($"[{c.Role}] close {c.Name} ({reason})");
                c.Client.Dispose();
            }
        }

        private void CloseRole(string role, string reason)
        {
            List<TcpListener> listeners;
            lock (m_Lock)
            {
                listeners = m_Listeners.Where(l => l.Role == role).Select(l => l.Listener).ToList();
                m_Listeners.RemoveAll(l => l.Role == role);
            }
            listeners.ForEach(l => l.Stop());
            Snapshot(role).ForEach(c => Close(c, reason));
        }

        private List<Connection> Snapshot(string role)
        {
            lock (m_Lock)
            {
                return m_Connections.Where(c => role == null || c.Role == role).ToList();
            }
        }

        private static void CheckRole(string role)
        {
            if (role != Gateway && role != Hall && role != Room)
            {
                throw new ArgumentException($"unknown role '{role}' (gateway, hall or room)", nameof(role));
            }
        }

        private void Log(string line)
        {
            lock (m_LogLock)
            {
                try
                {
                    m_Options.Log?.Invoke(line);
                }
                catch (Exception)
                {
                    // A failing log sink must not take a connection down.
                }
            }
        }

        private sealed class Connection
        {
            public readonly string Role;
            public readonly string Name;
            public readonly TcpClient Client;
            public readonly NetworkStream Stream;
            public int ClosedFlag;

            public Connection(string role, TcpClient client)
            {
                Role = role;
                Client = client;
                Client.NoDelay = true;
                Stream = client.GetStream();
                Name = client.Client.RemoteEndPoint.ToString();
            }

            public bool Closed => Volatile.Read(ref ClosedFlag) != 0;
        }
    }
}
