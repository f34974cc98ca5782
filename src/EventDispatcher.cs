/*
 * Passes events by ID from a sender to every callback registered for that ID. The instance is made
 * on first use and goes with the scene, taking its listeners along.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EventID
{
    DragScrollViewCompleted
}

public class EventDispatcher : MonoBehaviour
{
    private static EventDispatcher _instance;

    private readonly Dictionary<EventID, Action<Component, object>> _listeners = new Dictionary<EventID, Action<Component, object>>();

    public static EventDispatcher Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("EventDispatcher").AddComponent<EventDispatcher>();
            }
            return _instance;
        }
    }

    public void RegisterListener(EventID eventID, Action<Component, object> callback)
    {
        Action<Component, object> listeners;
        _listeners.TryGetValue(eventID, out listeners);
        _listeners[eventID] = listeners + callback;
    }

    public void PostEvent(EventID eventID, Component sender, object param)
    {
        Action<Component, object> listeners;
        if (_listeners.TryGetValue(eventID, out listeners))
        {
            listeners(sender, param);
        }
    }
}
