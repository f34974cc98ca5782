/*
 * Sums puzzle and star totals per pack category, then adds the categories into overall totals.
 * Every level counts three stars. Packs flagged Additional count only toward the full totals, not
 * the free-only ones. Instances come from ComputeFromPackList, and their overall totals never
 * change after construction.
 */
using System.Collections.Generic;
using GarleVia.Libraries.Flow3D;
using PelnoNor.Utils;

public sealed class LevelPacksMetadata
{
	public sealed class CategoryInfo
	{
		public readonly PackCategory Category;
		
		public int TotalPuzzleCount;
		public int TotalPuzzleCount_FreeOnly;
		public int TotalStars;
		public int TotalStars_FreeOnly;

		public CategoryInfo(PackCategory category)
		{
			Category = category;
		}
	}

	public readonly int TotalPuzzleCount;
	public readonly int TotalStars;
	public readonly int TotalPuzzleCount_FreeOnly;
	public readonly int TotalStarsFreeOnly;

	private readonly Dictionary<PackCategory, CategoryInfo> _categories = new Dictionary<PackCategory, CategoryInfo>();

	private LevelPacksMetadata(IEnumerable<LevelPacks.Entry> packs)
	{
		foreach (var pack in packs)
		{
			// Creates a category entry the first time that category appears in the list.
			var cat = _categories.GetOrDefault(pack.Category, null);
			if (cat == null)
			{
				cat = new CategoryInfo(pack.Category);
				_categories.Add(pack.Category, cat);
			}

			cat.TotalPuzzleCount += pack.LevelCount;
			// Three stars per level, so a 10-level pack adds 30.
			cat.TotalStars += pack.LevelCount * App.StarsPerLevel;

			if (pack.Additional)
			{
				continue;
			}

			cat.TotalPuzzleCount_FreeOnly += pack.LevelCount;
			cat.TotalStars_FreeOnly += pack.LevelCount * App.StarsPerLevel;
		}

		// compute

		foreach (var cat in _categories.Values)
		{
			TotalPuzzleCount += cat.TotalPuzzleCount;
			TotalPuzzleCount_FreeOnly += cat.TotalPuzzleCount_FreeOnly;
			TotalStars += cat.TotalStars;
			TotalStarsFreeOnly += cat.TotalStars_FreeOnly;
		}
	}

	public CategoryInfo GetCategory(PackCategory category)
	{
		// Throws KeyNotFoundException for a category that had no packs in the list.
		return _categories[category];
	}

	public static LevelPacksMetadata ComputeFromPackList(IEnumerable<LevelPacks.Entry> packs)
	{
		return new LevelPacksMetadata(packs);
	}
}
