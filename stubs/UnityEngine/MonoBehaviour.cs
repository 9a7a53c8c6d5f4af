// Stand-in for UnityEngine's MonoBehaviour, Coroutine and the yield instructions (Unity is not on this machine).
// Engine (Engine.cs) runs the messages, coroutines and Invoke timers each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a script's lifecycle flags and passes coroutines and Invoke timers to Engine. Starting
	/// a coroutine by name finds the method by reflection and falls back to a one-parameter method,
	/// which then receives null. If no such method returns IEnumerator, it logs an error and
	/// returns null. Each Coroutine records its owner, root enumerator and method name so the Stop
	/// calls can match them. Its stack, wait object and waiters carry its progress between frames.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_Started, m_OnEnableCalled;

		public static void print(object message) { Debug.Log(message); }
		internal override void OnAdded() { Engine.s_Behaviours.Add(this); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			return Engine.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Engine.FindMethod(GetType(), methodName, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Root == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine && c.m_Owner == this); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_MethodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.m_Owner == this); }

		// ---- Invoke ----
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;          // what the coroutine waits for
		internal int m_WaitStamp;        // frame (or end-of-frame pass) in which it yielded
		internal double m_ResumeAt;      // game time for WaitForSeconds
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// A coroutine that yields an AsyncOperation resumes once isDone; subclasses (web requests, scene loads) say when.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		Action<AsyncOperation> m_Completed;
		public bool isDone { get { return PollDone(); } }
		public float progress { get { return isDone ? 1f : m_Progress; } }
		public int priority { get; set; }
		internal virtual bool PollDone() { return m_IsDone; }
		internal void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			m_Completed?.Invoke(this);
		}
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
	}
}
