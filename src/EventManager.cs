using System.Collections.Generic;
using UnityEngine;
using ZennoVia.EnumList;

/// <summary>
/// Base of M_EventManager: posting calls every listener of the event at once, in the order they
/// were added. An event with no listener is ignored; nothing is queued for late listeners.
/// </summary>
public class EventManager : MonoBehaviour
{
    public delegate void OnEventListener(EVENT_TYPE eventType, Component sender, object param = null);

    // Created here, not in Awake, because M_EventManager declares its own Awake.
    private Dictionary<EVENT_TYPE, List<OnEventListener>> listeners = new Dictionary<EVENT_TYPE, List<OnEventListener>>();

    public void AddListener(EVENT_TYPE eventType, OnEventListener listener)
    {
        List<OnEventListener> tmpList;
        if (!listeners.TryGetValue(eventType, out tmpList))
        {
            tmpList = new List<OnEventListener>();
            listeners.Add(eventType, tmpList);
        }
        tmpList.Add(listener);
    }

    public void PostNotification(EVENT_TYPE eventType, Component sender, object param = null)
    {
        List<OnEventListener> tmpList;
        if (!listeners.TryGetValue(eventType, out tmpList))
        {
            return;
        }
        // A copy, so listeners may add or remove listeners while the event is being dispatched.
        foreach (OnEventListener tmpListener in tmpList.ToArray())
        {
            tmpListener(eventType, sender, param);
        }
    }

    /// <summary>
    /// Drops the listeners of every event except keepEvent.
    /// </summary>
    public void RemoveAllExceptEvent(EVENT_TYPE keepEvent)
    {
        foreach (EVENT_TYPE tmpType in new List<EVENT_TYPE>(listeners.Keys))
        {
            if (tmpType != keepEvent)
            {
                listeners.Remove(tmpType);
            }
        }
    }
}
