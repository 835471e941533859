// Stand-in for the Mobile Native Popups plug-in (MNP preloader, MNPopup dialogs), printed instead of drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MNP
{
    public static void ShowPreloader(string title, string message) { Debug.Log("MNP preloader: " + title + ": " + message); }
    public static void HidePreloader() { Debug.Log("MNP preloader hidden"); }
}

public class MNPopup
{
    readonly string title;
    readonly string message;
    readonly List<(string title, Action callback)> actions = new List<(string, Action)>();
    readonly List<Action> dismissListeners = new List<Action>();

    /// <summary>Host hook: the popup last shown and not yet closed, or null.</summary>
    public static MNPopup Current { get; private set; }

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public override string ToString() => title + ": " + message;

    public void AddAction(string title, Action callback) { actions.Add((title, callback)); }

    public void AddDismissListener(Action callback) { dismissListeners.Add(callback); }

    public void Show()
    {
        var titles = new List<string>();
        foreach (var a in actions) titles.Add(a.title);
        Debug.Log("MNPopup " + title + ": " + message + " [" + string.Join(", ", titles) + "]");
        Current = this;
    }

    /// <summary>
    /// Host hook: presses the action of that title (any case) on the current popup: runs it, then
    /// the dismiss listeners, and closes the popup. False if no popup is open or it has no such action.
    /// </summary>
    public static bool Press(string actionTitle)
    {
        MNPopup popup = Current;
        if (popup == null) return false;
        foreach (var a in popup.actions)
        {
            if (!string.Equals(a.title, actionTitle, StringComparison.OrdinalIgnoreCase)) continue;
            Current = null;
            Debug.Log("MNPopup " + popup.title + ": pressed " + a.title);
            a.callback?.Invoke();
            foreach (Action listener in popup.dismissListeners) listener?.Invoke();
            return true;
        }
        return false;
    }
}
