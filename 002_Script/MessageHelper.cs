/*
 * Game-wide messages: listeners register a MessageHandler under a MessageName, Broadcast calls the
 * handlers registered under that name. A name carries one handler signature; broadcasting with
 * another signature is an error.
 */
using System;
using System.Collections.Generic;

public static class MessageHelper
{
    /// <summary>
    /// One delegate per name, holding every handler added under it; the runtime type of the first
    /// handler fixes the signature for that name.
    /// </summary>
    private static readonly Dictionary<MessageName, Delegate> s_handlers = new Dictionary<MessageName, Delegate>();

    public static void AddListener(MessageName name, MessageHandler handler) { Add(name, handler); }
    public static void AddListener<T>(MessageName name, MessageHandler<T> handler) { Add(name, handler); }
    public static void AddListener<T1, T2>(MessageName name, MessageHandler<T1, T2> handler) { Add(name, handler); }
    public static void AddListener<T1, T2, T3, T4>(MessageName name, MessageHandler<T1, T2, T3, T4> handler) { Add(name, handler); }

    public static void RemoveListener(MessageName name, MessageHandler handler) { Remove(name, handler); }
    public static void RemoveListener<T>(MessageName name, MessageHandler<T> handler) { Remove(name, handler); }
    public static void RemoveListener<T1, T2>(MessageName name, MessageHandler<T1, T2> handler) { Remove(name, handler); }
    public static void RemoveListener<T1, T2, T3, T4>(MessageName name, MessageHandler<T1, T2, T3, T4> handler) { Remove(name, handler); }

    /// <summary>
    /// With no listener under the name, nothing is called.
    /// </summary>
    public static void Broadcast(MessageName name)
    {
        MessageHandler handler = Get<MessageHandler>(name);
        if (handler != null)
        {
            handler();
        }
    }

    public static void Broadcast<T>(MessageName name, T arg)
    {
        MessageHandler<T> handler = Get<MessageHandler<T>>(name);
        if (handler != null)
        {
            handler(arg);
        }
    }

    public static void Broadcast<T1, T2>(MessageName name, T1 arg1, T2 arg2)
    {
        MessageHandler<T1, T2> handler = Get<MessageHandler<T1, T2>>(name);
        if (handler != null)
        {
            handler(arg1, arg2);
        }
    }

    private static void Add(MessageName name, Delegate handler)
    {
        Delegate current;
        // When the name is absent, current stays null, and Delegate.Combine(null, handler) yields
        // just the handler.
        s_handlers.TryGetValue(name, out current);
        // For example, adding a MessageHandler<int> under a name that holds MessageHandler<string>
        // throws, and the entry is left as it was.
        if (current != null && current.GetType() != handler.GetType())
        {
            throw new ArgumentException(string.Format("Listener for {0} is {1}, not {2}", name, current.GetType(), handler.GetType()));
        }
        // Adding the same handler twice makes Broadcast call it twice; one Remove takes off only
        // one of the two.
        s_handlers[name] = Delegate.Combine(current, handler);
    }

    private static void Remove(MessageName name, Delegate handler)
    {
        Delegate current;
        if (!s_handlers.TryGetValue(name, out current))
        {
            return;
        }
        current = Delegate.Remove(current, handler);
        // After the last handler is removed, the entry is deleted, so Broadcast finds no listener
        // rather than a null delegate.
        if (current == null)
        {
            s_handlers.Remove(name);
        }
        else
        {
            s_handlers[name] = current;
        }
    }

    private static D Get<D>(MessageName name) where D : Delegate
    {
        Delegate current;
        if (!s_handlers.TryGetValue(name, out current))
        {
            return null;
        }
        // The cast fails when the stored delegate has another signature; that throws instead of
        // skipping the listeners silently.
        D handler = current as D;
        if (handler == null)
        {
            throw new InvalidOperationException(string.Format("Broadcast {0} as {1}, but its listeners are {2}", name, typeof(D), current.GetType()));
        }
        return handler;
    }
}
