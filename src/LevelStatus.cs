/// <summary>
/// Holds a level's best moves and stars. Merging keeps the fewest moves and the most stars.
/// </summary>
public sealed class LevelStatus
{
	public static readonly LevelStatus None = new LevelStatus();

	public int BestTime;
	public int BestMoves;
	public int Stars;

	public LevelStatus()
	{
	}

	public bool IsSolved
	{
		get { return Stars > 0; }
	}

	public bool IsPerfect
	{
		get { return Stars == App.StarsPerLevel; }
	}

	public void MergeResult(int bestMoves, int stars)
	{
		// A BestMoves of zero or less means there is no record yet, so the first result is always
		// taken; an incoming zero is no record and replaces none.
		if (bestMoves > 0 && (BestMoves <= 0 || bestMoves < BestMoves))
		{
			BestMoves = bestMoves;
		}
		if (Stars < stars)
		{
			Stars = stars;
		}
	}

	public void MergeResult(LevelStatus other)
	{
		MergeResult(other.BestMoves, other.Stars);
	}
}
