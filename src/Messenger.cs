/*
 * Routes named events through a static table holding one delegate per event name. AddListener and
 * RemoveListener combine handlers into that delegate or subtract them from it. Broadcast casts the
 * stored delegate to the callback type matching its arguments and invokes it. Every listener for
 * one name must therefore share one signature, or adding it fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public delegate void Callback();

public delegate void Callback<T>(T arg1);

public delegate void Callback<T, U>(T arg1, U arg2);

public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>
/// Broadcasts named game events to the listeners added for them; listeners of one event share its
/// callback signature. Cleanup drops every listener, so each scene adds its own again.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// Static, so entries outlive scene loads until they are removed or Cleanup runs.
    /// </summary>
    static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType)
    {
        // If no listener exists, or the stored delegate has another signature, the cast yields
        // null and nothing is called.
        var callback = Get(eventType) as Callback;
        if (callback != null) callback();
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        var callback = Get(eventType) as Callback<T>;
        if (callback != null) callback(arg1);
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        var callback = Get(eventType) as Callback<T, U>;
        if (callback != null) callback(arg1, arg2);
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }

    static void Add(string eventType, Delegate handler)
    {
        // Combining with a missing entry returns the handler itself. Combining with a delegate of
        // a different type throws ArgumentException.
        eventTable[eventType] = Delegate.Combine(Get(eventType), handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        // Removing a handler that was never added leaves the delegate unchanged.
        var remaining = Delegate.Remove(Get(eventType), handler);
        // When the last handler goes, the key is dropped, so lookups find no entry instead of an
        // empty delegate.
        if (remaining == null) eventTable.Remove(eventType);
        else eventTable[eventType] = remaining;
    }

    static Delegate Get(string eventType)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        return d;
    }
}
