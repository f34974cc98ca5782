/*
 * Holds level results per pack key and merges another progress object into this one, pack by pack
 * and level by level.
 */
using System.Collections.Generic;

public sealed class PlayerProgress {
    public Dictionary<string, List<LevelStatus>> Packs = new Dictionary<string, List<LevelStatus>>();
		
    public List<LevelStatus> GetPack(string sku, int ensureItemCount = 0) {
        if (!Packs.TryGetValue(sku, out var results)) {
            results = new List<LevelStatus>();
            Packs[sku] = results;
        }

        // Pads with new LevelStatus entries up to ensureItemCount; a longer list is never
        // shortened.
        for (int i = results.Count; i < ensureItemCount; i++) {
            results.Add(new LevelStatus());
        }

        return results;
    }

    public void MergeWithProgress(PlayerProgress progress) {
        foreach (var keyValue in progress.Packs) {
            var sku = keyValue.Key;
            var list = keyValue.Value;

            // Padding to the other list's length keeps current[j] in range; levels past that
            // length are left unmerged.
            var current = GetPack(sku, list.Count);

            for (int j = 0; j < list.Count; j++) {
                current[j].MergeResult(list[j]);
            }
        }
    }
}
