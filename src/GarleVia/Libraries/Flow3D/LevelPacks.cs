using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GarleVia.Libraries.Flow3D
{
    /// <summary>
    /// The level packs listed in Resources/packs, one a line with tab separated fields: sku, category (Classic,
    /// SixSides, or TimeTrial for the time trial packs in difficulty order), 1 for an additional (paid) pack,
    /// stars to unlock, colour as RRGGBB, title, description. The levels of a pack are the text pack Resources/sku.
    /// </summary>
    public static class LevelPacks
    {
        public sealed class Entry
        {
            public readonly string Title;
            public readonly string Sku;
            public readonly Color Color;
            public string Description;
            public PackCategory Category;
            public bool Additional;
            public int StarsToUnlock;
            public int LevelCount;
            public Func<int, CubePuzzle> LevelProvider;

            public Entry(string title, string sku, Color color)
            {
                Title = title;
                Sku = sku;
                Color = color;
            }

            public CubePuzzle GetLevel(int level)
            {
                return LevelProvider(level);
            }
        }

        public static readonly List<Entry> Packs = new List<Entry>();
        public static readonly List<Entry> CustomPacks = new List<Entry>();
        public static readonly LevelPacksMetadata Info;
        private static readonly List<Entry> TimeTrialPacks = new List<Entry>();

        public static int TotalPuzzleCount_FreeOnly { get { return Info.TotalPuzzleCount_FreeOnly; } }

        static LevelPacks()
        {
            foreach (string line in Resources.Load<TextAsset>("packs").text.Split('\n'))
            {
                string[] fields = line.TrimEnd('\r').Split('\t');
                if (fields.Length < 7)
                    continue;

                string levels = Resources.Load<TextAsset>(fields[0]).text;
                int rgb = Convert.ToInt32(fields[4], 16);
                var pack = new Entry(fields[5], fields[0], new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f))
                {
                    Description = fields[6],
                    Additional = fields[2] == "1",
                    StarsToUnlock = int.Parse(fields[3]),
                    LevelCount = levels.Split('\n').Count(l => l.Trim().Length > 0 && l[0] != '@'),
                    LevelProvider = level => PuzzleParser.ParseLevelText(new StringReader(levels), level)
                };

                if (fields[1] == "TimeTrial")
                    TimeTrialPacks.Add(pack);
                else
                {
                    pack.Category = (PackCategory) Enum.Parse(typeof(PackCategory), fields[1]);
                    Packs.Add(pack);
                }
            }
            Info = LevelPacksMetadata.ComputeFromPackList(Packs);
        }

        public static Entry GetBySku(string sku)
        {
            return Packs.Concat(CustomPacks).FirstOrDefault(p => p.Sku == sku);
        }

        /// <summary>
        /// The time trial pack of a difficulty from 1 to 3.
        /// </summary>
        public static Entry GetTimeTrialPack(int level)
        {
            return TimeTrialPacks[level - 1];
        }
    }
}
