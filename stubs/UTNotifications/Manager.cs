// Stand-in for UTNotifications' Manager: a scheduled local notification is only printed.
using System;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        public static readonly Manager Instance = new Manager();

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            EngineHost.Print("[notification " + id + " at " + triggerDateTime + "] " + title + ": " + text);
        }
    }
}
