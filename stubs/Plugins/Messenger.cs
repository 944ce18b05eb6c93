// Stand-in for the Messenger event hub, an outside script that is not here: a small working
// replacement written from its callers. Listeners are kept per event name and type.
using System;
using System.Collections.Generic;
using System.Linq;

public delegate void Callback<T>(T arg1);

public class ListenerException : Exception
{
    public ListenerException(string message) : base(message) { }
}

public static class Messenger
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Delegate listeners;
        eventTable.TryGetValue(eventType, out listeners);
        if (listeners != null && !(listeners is Callback<T>))
        {
            throw new ListenerException(string.Format("Listeners of {0} take {1}, not {2}", eventType, listeners.GetType().Name, handler.GetType().Name));
        }
        eventTable[eventType] = Delegate.Combine(listeners, handler);
    }

    // Complains about a listener that it does not hold.
    public static void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        Delegate listeners;
        if (!eventTable.TryGetValue(eventType, out listeners) || !listeners.GetInvocationList().Contains(handler))
        {
            throw new ListenerException(string.Format("{0} holds no such listener", eventType));
        }
        var rest = Delegate.Remove(listeners, handler);
        if (rest == null) eventTable.Remove(eventType);
        else eventTable[eventType] = rest;
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate listeners;
        if (!eventTable.TryGetValue(eventType, out listeners)) return;
        var callback = listeners as Callback<T>;
        if (callback == null) throw new ListenerException(string.Format("Listeners of {0} do not take {1}", eventType, typeof(T).Name));
        callback(arg1);
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
