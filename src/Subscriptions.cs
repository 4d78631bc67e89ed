/*
 * Wraps a System.Action delegate taking zero to four arguments so listeners can be added, removed
 * and invoked as one event. AddListener removes a listener before adding it, so each listener is
 * held at most once however often it is added. Invoke does nothing when no listener is registered.
 * SubscriptionEvents exposes one shared parameterless instance.
 */
using System;

public class eventWraper 
{
	System.Action m_delegate = null;
	public void Invoke()
	{
		// Listeners run in the order they were added; an exception from one stops the ones after
		// it.
		if (m_delegate != null)
			m_delegate();//invoke
	}
	
	public void AddListener(System.Action listener)
	{
		// Removing first does nothing when the listener is absent, so a second add of the same
		// method and target still leaves one copy, and a single RemoveListener fully detaches it.
		m_delegate -= listener;//make sure there are no double add
		m_delegate += listener;
	}

	public void RemoveListener(System.Action listener)
	{
		m_delegate -= listener;
	}
}

public class eventWraper<T> {
	System.Action<T> m_delegate = null;
	public void Invoke(T param)
	{
		if (m_delegate != null)
			m_delegate(param);//invoke
	}

	public void AddListener(System.Action<T> listener)
	{
		m_delegate -= listener;//make sure there are no double add
		m_delegate += listener;
	}

	public void RemoveListener(System.Action<T> listener)
	{
		m_delegate -= listener;
	}
}

public class eventWraper<T1,T2> {
	System.Action<T1,T2> m_delegate = null;
	public void Invoke(T1 param1,T2 param2)
	{
		if (m_delegate != null)
			m_delegate(param1, param2);//invoke
	}
	
	public void AddListener(System.Action<T1, T2> listener)
	{
		m_delegate -= listener;//make sure there are no double add
		m_delegate += listener;
	}
	
	public void RemoveListener(System.Action<T1, T2> listener)
	{
		m_delegate -= listener;
	}
}

public class eventWraper<T1, T2, T3> {
	System.Action<T1, T2, T3> m_delegate = null;
	public void Invoke(T1 param1, T2 param2, T3 param3)
	{
		if (m_delegate != null)
			m_delegate(param1, param2, param3);//invoke
	}
	public void AddListener(System.Action<T1, T2, T3> listener)
	{
		m_delegate -= listener;//make sure there are no double add
		m_delegate += listener;
	}
	
	public void RemoveListener(System.Action<T1, T2, T3> listener)
	{
		m_delegate -= listener;
	}
}

public class eventWraper<T1, T2, T3, T4> {
	System.Action<T1, T2, T3, T4> m_delegate = null;
	public void Invoke(T1 param1, T2 param2, T3 param3, T4 param4)
	{
		if (m_delegate != null)
			m_delegate(param1, param2, param3, param4);//invoke
	}
	public void AddListener(System.Action<T1, T2, T3, T4> listener)
	{
		m_delegate -= listener;//make sure there are no double add
		m_delegate += listener;
	}
	
	
	public void RemoveListener(System.Action<T1, T2, T3, T4> listener)
	{
		m_delegate -= listener;
	}
}

public class SubscriptionEvents
{
	/// <summary>
	/// Static and shared, so every listener added here is invoked by any caller of
	/// updateEvent.Invoke.
	/// </summary>
	public static eventWraper updateEvent = new eventWraper();
}
