namespace PelnoNor.Utils
{
	/// <summary>
	/// Seeded random numbers: the same seed gives the same sequence.
	/// </summary>
	public class ADRandom : System.Random
	{
		public ADRandom(int seed) : base(seed)
		{
		}
	}
}
