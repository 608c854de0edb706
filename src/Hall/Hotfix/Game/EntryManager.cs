/*
 * Creates game entries by reflection from their name and caches one per name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hall.Hotfix.Game
{
    public class EntryManager
    {
        public readonly Dictionary<string, IGameEntry> entries = new ();

        private static EntryManager instance;

        public static EntryManager Ins
        {
            get
            {
                if (instance == null)
                {
                    instance = new EntryManager();
                }

                return instance;
            }
        }

        public IGameEntry GetEntry(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("游戏别名不允许为空！");
            }

            if (entries.TryGetValue(name, out var value))
            {
                return value;
            }

            string typeName;
            var first = name.First();
            // The name "fishing" becomes "FishingEntry" and is looked up case-insensitively as
            // "Game.FishingEntry" in the game assembly; a missing type throws, and a type not
            // derived from AbstractGameEntry fails the cast.
            typeName = first.ToString().ToUpper() + name[1..] + "Entry";
            var entry = (AbstractGameEntry)Activator.CreateInstance(
                Main.ProcedureCodeInit.gameAssembly.GetType($"Game.{typeName}", true, true));
            
            entry.bundle = name;
            // Cached, so later calls with this name return the same instance.
            entries[name] = entry;
            return entry;
        }
    }
}
