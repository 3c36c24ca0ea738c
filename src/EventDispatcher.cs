/*
 * Routes game events by name to multicast delegates held in a static table shared by the whole
 * program. Adding a listener creates the entry on first use and fixes that name to one delegate
 * signature. Removing the last listener deletes the entry, and triggering calls each listener in
 * turn with the given arguments. CleanUp drops every entry whose name was not registered through
 * MakeAsPermanent. TriggerEventOnTarget delivers an event object straight to one listener and then
 * disposes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for event objects passed to TriggerEventOnTarget; subclasses may override Dispose to
/// release their own data.
/// </summary>
public class EventDefine
{
	public EventName eventName;

	public virtual void Dispose()
	{
	}
}
public class EventDispatcher
{
	/// <summary>
	/// Holds one combined delegate per event name. A key with a null value exists only between
	/// OnListenerAdding and the assignment that follows it, or while the last listener is being
	/// removed.
	/// </summary>
	private static Dictionary<EventName, Delegate> s_Router = new Dictionary<EventName, Delegate>();

	/// <summary>
	/// Names listed here survive CleanUp. The list may hold duplicates, which the lookup in CleanUp
	/// tolerates.
	/// </summary>
	private static List<EventName> s_PermanentEventTypes = new List<EventName>();

	/// <summary>
	/// Never returns false: it either approves the add or throws. For a new name it inserts a null
	/// entry so callers can index the table. For an existing name with a different signature, e.g.
	/// an Action&lt;int&gt; entry given an Action&lt;string&gt;, it throws because the two
	/// delegates could not be combined.
	/// </summary>
	private static bool OnListenerAdding(EventName eventType, Delegate listenerBeingAdded)
	{
		if (!s_Router.ContainsKey(eventType))
		{
			s_Router.Add(eventType, null);
			return true;
		}
		if (s_Router[eventType] != null && s_Router[eventType].GetType() != listenerBeingAdded.GetType())
		{
			throw new Exception(string.Format("Try to add not correct event {0}. Current type is {1}, adding type is {2}.", eventType, s_Router[eventType].GetType().Name, listenerBeingAdded.GetType().Name));
		}
		return true;
	}

	/// <summary>
	/// Returns false when the name has no entry, so removing from an unknown event does nothing. A
	/// signature mismatch throws, as in OnListenerAdding.
	/// </summary>
	private static bool OnListenerRemoving(EventName eventType, Delegate listenerBeingRemoved)
	{
		if (!s_Router.ContainsKey(eventType))
		{
			return false;
		}
		if (s_Router[eventType] != null && s_Router[eventType].GetType() != listenerBeingRemoved.GetType())
		{
			throw new Exception(string.Format("Remove listener {0}\" failed, Current type is {1}, adding type is {2}.", eventType, s_Router[eventType].GetType(), listenerBeingRemoved.GetType()));
		}
		return true;
	}

	/// <summary>
	/// Deleting the emptied entry makes TriggerEvent return early for events with no listeners
	/// left.
	/// </summary>
	private static void OnListenerRemoved(EventName eventType)
	{
		if (s_Router.ContainsKey(eventType) && s_Router[eventType] == null)
		{
			s_Router.Remove(eventType);
		}
	}

	public static void MakeAsPermanent(EventName eventType)
	{
		s_PermanentEventTypes.Add(eventType);
	}

	/// <summary>
	/// Keys are gathered first and removed afterwards because a Dictionary cannot be modified while
	/// it is being enumerated.
	/// </summary>
	public static void CleanUp()
	{
		List<EventName> removeList = new List<EventName>();
		foreach (KeyValuePair<EventName, Delegate> pair in s_Router)
		{
			bool isPermanent = false;
			foreach (EventName permanentType in s_PermanentEventTypes)
			{
				if (pair.Key == permanentType)
				{
					isPermanent = true;
					break;
				}
			}
			if (!isPermanent)
			{
				removeList.Add(pair.Key);
			}
		}
		foreach (EventName key in removeList)
		{
			s_Router.Remove(key);
		}
	}

	/// <summary>
	/// Unlike the one-argument overload, this overload and those with two to four arguments do not
	/// check for duplicates. Adding the same handler twice makes it run twice per trigger.
	/// </summary>
	public static void AddListener(EventName eventType, Action handler)
	{
		if (OnListenerAdding(eventType, handler))
		{
			s_Router[eventType] = (Action)Delegate.Combine((Action)s_Router[eventType], handler);
		}
	}

	public static void AddListener<T>(EventName eventType, Action<T> handler)
	{
		if (!OnListenerAdding(eventType, handler))
		{
			return;
		}
		if (s_Router[eventType] == null)
		{
			s_Router[eventType] = handler;
			return;
		}
		// A handler counts as already registered when both its method and its target object match
		// an existing entry; in that case the add is silently skipped.
		Delegate[] invocationList = s_Router[eventType].GetInvocationList();
		if (invocationList != null)
		{
			Delegate[] listeners = invocationList;
			foreach (Delegate existing in listeners)
			{
				if (handler.Method == existing.Method && handler.Target == existing.Target)
				{
					return;
				}
			}
		}
		s_Router[eventType] = (Action<T>)Delegate.Combine((Action<T>)s_Router[eventType], handler);
	}

	public static void AddListener<T, U>(EventName eventType, Action<T, U> handler)
	{
		if (OnListenerAdding(eventType, handler))
		{
			if (s_Router[eventType] == null)
			{
				s_Router[eventType] = handler;
			}
			else
			{
				s_Router[eventType] = (Action<T, U>)Delegate.Combine((Action<T, U>)s_Router[eventType], handler);
			}
		}
	}

	public static void AddListener<T, U, V>(EventName eventType, Action<T, U, V> handler)
	{
		if (OnListenerAdding(eventType, handler))
		{
			if (s_Router[eventType] == null)
			{
				s_Router[eventType] = handler;
			}
			else
			{
				s_Router[eventType] = (Action<T, U, V>)Delegate.Combine((Action<T, U, V>)s_Router[eventType], handler);
			}
		}
	}

	public static void AddListener<T, U, V, W>(EventName eventType, Action<T, U, V, W> handler)
	{
		if (OnListenerAdding(eventType, handler))
		{
			if (s_Router[eventType] == null)
			{
				s_Router[eventType] = handler;
			}
			else
			{
				s_Router[eventType] = (Action<T, U, V, W>)Delegate.Combine((Action<T, U, V, W>)s_Router[eventType], handler);
			}
		}
	}

	public static void RemoveListener(EventName eventType, Action handler)
	{
		if (OnListenerRemoving(eventType, handler))
		{
			s_Router[eventType] = (Action)Delegate.Remove((Action)s_Router[eventType], handler);
			OnListenerRemoved(eventType);
		}
	}

	public static void RemoveListener<T>(EventName eventType, Action<T> handler)
	{
		if (OnListenerRemoving(eventType, handler))
		{
			s_Router[eventType] = (Action<T>)Delegate.Remove((Action<T>)s_Router[eventType], handler);
			OnListenerRemoved(eventType);
		}
	}

	public static void RemoveListener<T, U>(EventName eventType, Action<T, U> handler)
	{
		if (OnListenerRemoving(eventType, handler))
		{
			s_Router[eventType] = (Action<T, U>)Delegate.Remove((Action<T, U>)s_Router[eventType], handler);
			OnListenerRemoved(eventType);
		}
	}

	public static void RemoveListener<T, U, V>(EventName eventType, Action<T, U, V> handler)
	{
		if (OnListenerRemoving(eventType, handler))
		{
			s_Router[eventType] = (Action<T, U, V>)Delegate.Remove((Action<T, U, V>)s_Router[eventType], handler);
			OnListenerRemoved(eventType);
		}
	}

	public static void RemoveListener<T, U, V, W>(EventName eventType, Action<T, U, V, W> handler)
	{
		if (OnListenerRemoving(eventType, handler))
		{
			s_Router[eventType] = (Action<T, U, V, W>)Delegate.Remove((Action<T, U, V, W>)s_Router[eventType], handler);
			OnListenerRemoved(eventType);
		}
	}

	public static void TriggerEvent(EventName eventType)
	{
		if (!s_Router.TryGetValue(eventType, out var value))
		{
			return;
		}
		// Iterating a snapshot of the invocation list lets listeners add or remove handlers during
		// dispatch without changing who is called in this round.
		Delegate[] invocationList = value.GetInvocationList();
		foreach (Delegate listener in invocationList)
		{
			Action action = listener as Action;
			// A listener with the wrong signature throws and stops the remaining listeners. An
			// exception thrown inside a listener is only logged, so the next listener still runs.
			if (action == null)
			{
				throw new Exception(string.Format("TriggerEvent {0} error: types of parameters are not match.", eventType));
			}
			try
			{
				action();
			}
			catch (Exception exception)
			{
				Debug.LogException(exception, null);
			}
		}
	}

	/// <summary>
	/// The overloads with one to four arguments follow the same steps as the parameterless
	/// TriggerEvent, casting each listener to the matching Action type.
	/// </summary>
	public static void TriggerEvent<T>(EventName eventType, T arg1)
	{
		if (!s_Router.TryGetValue(eventType, out var value))
		{
			return;
		}
		Delegate[] invocationList = value.GetInvocationList();
		foreach (Delegate listener in invocationList)
		{
			Action<T> action = listener as Action<T>;
			if (action == null)
			{
				throw new Exception(string.Format("TriggerEvent {0} error: types of parameters are not match.", eventType));
			}
			try
			{
				action(arg1);
			}
			catch (Exception exception)
			{
				Debug.LogError(exception, null);
			}
		}
	}

	public static void TriggerEvent<T, U>(EventName eventType, T arg1, U arg2)
	{
		if (!s_Router.TryGetValue(eventType, out var value))
		{
			return;
		}
		Delegate[] invocationList = value.GetInvocationList();
		foreach (Delegate listener in invocationList)
		{
			Action<T, U> action = listener as Action<T, U>;
			if (action == null)
			{
				throw new Exception(string.Format("TriggerEvent {0} error: types of parameters are not match.", eventType));
			}
			try
			{
				action(arg1, arg2);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception, null);
			}
		}
	}

	public static void TriggerEvent<T, U, V>(EventName eventType, T arg1, U arg2, V arg3)
	{
		if (!s_Router.TryGetValue(eventType, out var value))
		{
			return;
		}
		Delegate[] invocationList = value.GetInvocationList();
		foreach (Delegate listener in invocationList)
		{
			Action<T, U, V> action = listener as Action<T, U, V>;
			if (action == null)
			{
				throw new Exception(string.Format("TriggerEvent {0} error: types of parameters are not match.", eventType));
			}
			try
			{
				action(arg1, arg2, arg3);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception, null);
			}
		}
	}

	public static void TriggerEvent<T, U, V, W>(EventName eventType, T arg1, U arg2, V arg3, W arg4)
	{
		if (!s_Router.TryGetValue(eventType, out var value))
		{
			return;
		}
		Delegate[] invocationList = value.GetInvocationList();
		foreach (Delegate listener in invocationList)
		{
			Action<T, U, V, W> action = listener as Action<T, U, V, W>;
			if (action == null)
			{
				throw new Exception(string.Format("TriggerEvent {0} error: types of parameters are not match.", eventType));
			}
			try
			{
				action(arg1, arg2, arg3, arg4);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception, null);
			}
		}
	}

	/// <summary>
	/// Bypasses the routing table and calls the target directly. The optional callback sees the
	/// event before Dispose, and passing dispose as false leaves cleanup to the caller.
	/// </summary>
	public static void TriggerEventOnTarget<T>(IEventListener target, T eventObj, Action<T> callbackBeforeDispose = null, bool dispose = true) where T : EventDefine
	{
		target.OnGameEvent(eventObj);
		if (callbackBeforeDispose != null)
		{
			callbackBeforeDispose(eventObj);
		}
		if (dispose)
		{
			eventObj.Dispose();
		}
	}
}
