/*
 * Gives a static JSON.Parse entry point that forwards to JSONNode.Parse.
 */
namespace SimpleJSON 
{
	public static class JSON 
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}// End of JSON
}
