/*
 * Converts player progress to and from a binary blob for cloud saves. The blob is an Int32
 * version, then a pack count, then for each pack its id, its level count and one moves/stars pair
 * of Int32s per level. Packing writes only packs listed in LevelPacks that have statuses. Parsing
 * merges each level result into a new PlayerProgress.
 */
using System.Collections.Generic;
using System.IO;
using GarleVia.Libraries.Flow3D;

public class CloudDataParser
{
	private const int ParserVersion = 1;

    private PlayerProgress ParsePlayerProgress(BinaryReader reader, int parserVersion)
    {
        PlayerProgress progress = new PlayerProgress();

        // Reads must follow exactly the order PackPlayerProgress writes, or every later field is
        // read from the wrong bytes.
        int numPacks = reader.ReadInt32();
        for (int i = 0; i < numPacks; i++)
        {
            string packId = reader.ReadString();
            int numLevels = reader.ReadInt32();

            // statuses is indexed from 0 to numLevels - 1, so the list GetPack returns must hold
            // that many entries.
            List<LevelStatus> statuses = progress.GetPack(packId, numLevels);
            for (int j = 0; j < numLevels; j++)
            {
                int bestMoves = reader.ReadInt32();
                int stars = reader.ReadInt32();
                statuses[j].MergeResult(bestMoves, stars);
            }
        }

        return progress;
    }

    private void PackPlayerProgress(BinaryWriter writer, PlayerProgress progress)
    {
        Dictionary<string, List<LevelStatus>> validPacks = new Dictionary<string, List<LevelStatus>>();
        foreach (LevelPacks.Entry e in LevelPacks.Packs)
        {
            // A level count of 0 is passed here, and packs with no statuses are left out of the
            // blob.
            List<LevelStatus> statuses = progress.GetPack(e.Sku, 0);
            if (statuses.Count > 0) validPacks.Add(e.Sku, statuses);
        }

        // The pack count comes before the packs, so the valid packs are collected first and
        // written afterwards.
        writer.Write(validPacks.Count);
        foreach (KeyValuePair<string, List<LevelStatus>> e in validPacks)
        {
            string packId = e.Key;
            List<LevelStatus> statuses = e.Value;

            writer.Write(packId);
            writer.Write(statuses.Count);
            foreach (LevelStatus status in statuses)
            {
                writer.Write(status.BestMoves);
                writer.Write(status.Stars);
            }
        }
    }

    public PlayerProgress ParsePlayerProgress(byte[] bytes)
    {
        // An empty array yields null rather than an empty progress, so callers must check the
        // result.
        if (bytes.Length == 0) 
            return null;

        using (MemoryStream memory = new MemoryStream(bytes))
        {
            BinaryReader reader = new BinaryReader(memory);

            // We ignore the version of the save file, because we don't have to.
            // Older save files certainly have fewer levels or fewer fields in them,
            // so we can merge them in an order-independent manner.
            int version = reader.ReadInt32();
            return ParsePlayerProgress(reader, version);
        }
    }

    public byte[] PackPlayerProgress(PlayerProgress progress)
    {
        using (MemoryStream memory = new MemoryStream())
        {
            BinaryWriter writer = new BinaryWriter(memory);
            // The version goes ahead of the body, and the reader reads it first.
            writer.Write(ParserVersion);
            PackPlayerProgress(writer, progress);

            // The writer is flushed before ToArray so that all written data is in the stream.
            writer.Flush();
            return memory.ToArray();
        }
    }
}
