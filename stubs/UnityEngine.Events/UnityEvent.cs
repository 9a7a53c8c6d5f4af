// Stand-in for UnityEngine.Events (Unity is not on this machine): UnityAction delegates and UnityEvent with 0 to 3 arguments.
// Listeners added from code run in the order added when the event is invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call) { if (call != null) m_Listeners.Add(call); }
		protected void RemoveDelegate(Delegate call) { m_Listeners.RemoveAll(d => d.Equals(call)); }
		public void RemoveAllListeners() { m_Listeners.Clear(); }

		// A snapshot, so listeners may add or remove listeners while the event runs.
		protected Delegate[] Calls() => m_Listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke() { foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls()) a(arg0, arg1); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls()) a(arg0, arg1, arg2); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> a in Calls()) a(arg0, arg1, arg2, arg3); }
	}
}
