/*
 * Lets any MonoBehaviour register for and post events through the shared EventDispatcher instance,
 * passing itself as the sender when it posts.
 */
using UnityEngine;

public static class EventDispatcherExtension
{
	/// <summary>
	/// The sender is not passed on when registering; the dispatcher gets only the event ID and the
	/// callback.
	/// </summary>
	public static void RegisterListener(this MonoBehaviour sender, EventID eventID, System.Action<Component, object> callback)
	{
		EventDispatcher.Instance.RegisterListener(eventID, callback);
	}

	public static void PostEvent(this MonoBehaviour sender, EventID eventID, object param)
	{
		EventDispatcher.Instance.PostEvent(eventID, sender, param);
	}
 
 	public static void PostEvent(this MonoBehaviour sender, EventID eventID)
	{
		EventDispatcher.Instance.PostEvent(eventID, sender, null);
	}
}
