/*
 * Listeners are kept per event type in a static dictionary, so every instance shares them and they
 * outlive the component. call works through a copy of the type's list, so handlers may subscribe
 * or unsubscribe while it runs. A listener whose target object has been destroyed is removed when
 * a call reaches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event bus: subscribers of an event type hear every call of it; a subscription made with a
/// GameObject hears only the calls made with that object.
/// </summary>
public class LevelOperations : Singleton<LevelOperations, DestroyOnLoad>
{
    private class Listener
    {
        public Delegate action;
        public GameObject owner;
    }

    private static readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

    private static List<Listener> ListenersOf<T>()
    {
        List<Listener> list;
        if (!listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Listener>();
            listeners[typeof(T)] = list;
        }
        return list;
    }

    public void subscribe<T>(Action action)
    {
        ListenersOf<T>().Add(new Listener { action = action });
    }

    public void subscribe<T>(Action<T> action)
    {
        ListenersOf<T>().Add(new Listener { action = action });
    }

    public void subscribe<T>(Action<T> action, GameObject owner)
    {
        ListenersOf<T>().Add(new Listener { action = action, owner = owner });
    }

    /// <summary>
    /// Delegates are matched with Equals, which never matches a plain Action, so subscriptions
    /// without data can't be removed here.
    /// </summary>
    public static void Unsubscribe<T>(Action<T> action)
    {
        ListenersOf<T>().RemoveAll(l => l.action.Equals(action));
    }

    public void call<T>(T data)
    {
        call(data, null);
    }

    public void call<T>(T data, GameObject sender)
    {
        // The copy lets the loop remove dead listeners without breaking the enumeration.
        foreach (Listener l in ListenersOf<T>().ToArray())
        {
            // A call without a sender also reaches owned listeners, and an unowned listener hears
            // every call.
            if (l.owner != null && sender != null && l.owner != sender)
            {
                continue;
            }
            // A listener whose object is gone is dropped.
            if (l.action.Target is UnityEngine.Object target && target == null)
            {
                ListenersOf<T>().Remove(l);
                continue;
            }
            if (l.action is Action<T> withData)
            {
                withData(data);
            }
            else
            {
                ((Action)l.action)();
            }
        }
    }
}
