// Aliased by CloudSyncPlatform and CubeRotationController, which call none of its members.
namespace PelnoNor.PlainQuery
{
	public static class Query
	{
	}
}
