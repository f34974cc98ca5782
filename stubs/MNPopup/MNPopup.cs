// Stand-in for the native dialog plugin's MNPopup: Show prints the title, message and buttons through
// EngineHost.Print and the dialog stays open until the player answers it with Answer(label).
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNPopup
{
    // The dialog on screen, or null.
    public static MNPopup Current { get; private set; }

    readonly string _title, _message;
    readonly List<KeyValuePair<string, Action>> _actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message)
    {
        _title = title;
        _message = message;
    }

    public void AddAction(string title, Action action)
    {
        _actions.Add(new KeyValuePair<string, Action>(title, action));
    }

    public void Show()
    {
        Current = this;
        EngineHost.Print("[dialog] " + this);
    }

    // Presses the open dialog's button with this label (case ignored); false if none matches.
    public static bool Answer(string label)
    {
        if (Current == null) return false;
        foreach (var a in Current._actions)
            if (string.Equals(a.Key, label, StringComparison.OrdinalIgnoreCase))
            {
                Current = null;
                a.Value();
                return true;
            }
        return false;
    }

    public override string ToString()
    {
        var text = string.IsNullOrEmpty(_title) ? _message : _title + ": " + _message;
        foreach (var a in _actions) text += " [" + a.Key + "]";
        return text;
    }
}
