// Stand-in for the game's gateway, hall and room servers: the room list the hall sends, read
// from a plain rooms file (one room a line, tab-separated, `#` comments and blank lines skipped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Server
{
    /// <summary>
    /// One room. Port is the port its room server listens on: FilePort, or a free port under RoomPortsFree.
    /// </summary>
    public sealed class RoomEntry
    {
        public int GameId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int FilePort { get; set; }
        public int Port { get; set; }
        public int LessGold { get; set; }
        public int OnlineCount { get; set; }
        public string Description { get; set; }
        public int CellScore { get; set; }
        public int MaxScore { get; set; }

        /// <summary>Columns: game id, name, address, port, less gold, online count, description, cell score, max score.</summary>
        public static List<RoomEntry> Load(string path)
        {
            var rooms = new List<RoomEntry>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#'))
                {
                    continue;
                }
                string[] f = line.Split('\t');
                bool ok = f.Length == 9 && new[] { 0, 3, 4, 5, 7, 8 }.All(k => int.TryParse(f[k].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _));
                if (!ok)
                {
                    throw new FormatException($"{path}:{i + 1}: want 9 tab-separated fields (game id, name, address, port, less gold, " +
                        "online count, description, cell score, max score) with numbers in the number columns");
                }
                int Num(int k) => int.Parse(f[k].Trim(), CultureInfo.InvariantCulture);
                rooms.Add(new RoomEntry
                {
                    GameId = Num(0), Name = f[1], Address = f[2], FilePort = Num(3), Port = Num(3), LessGold = Num(4),
                    OnlineCount = Num(5), Description = f[6], CellScore = Num(7), MaxScore = Num(8),
                });
            }
            return rooms;
        }
    }
}
