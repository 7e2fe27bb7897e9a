// Part of the stand-in for the Unity engine (assembly UnityEngine): the frame loop that Unity runs.
// A host or a test calls PlayerLoop.RunFrame for each frame and PlayerLoop.Reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static float s_FixedAccumulator;
		static int s_FixedStep;
		static bool s_InEndOfFrame;

		// Exceptions thrown by scripts during messages and coroutines (logged and kept going, as Unity does).
		public static readonly List<Exception> LoggedExceptions = new List<Exception>();

		enum Phase
		{
			Fixed,
			Update,
			EndOfFrame
		}

		sealed class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float due;
			internal float rate;
			internal bool cancelled;
		}

		// Runs one frame: Start, FixedUpdate steps, Update, Invoke timers, coroutines, LateUpdate,
		// end-of-frame coroutines, then the queued Destroy calls.
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			RunStarts();
			if (Time.fixedDeltaTime > 0f)
			{
				// Unity itself caps Time.deltaTime at maximumDeltaTime, but this stub does not:
				// Time.Advance leaves deltaTime as passed in, and only this accumulator is capped.
				// With the defaults, a 1-second frame gives Update a deltaTime of 1, yet runs at
				// most 16 FixedUpdate steps, since the cap is max(1/3, 0.02) ≈ 0.333 s and each
				// step takes 0.02 s.
				s_FixedAccumulator = Math.Min(s_FixedAccumulator + Time.deltaTime, Math.Max(Time.maximumDeltaTime, Time.fixedDeltaTime));
				while (s_FixedAccumulator >= Time.fixedDeltaTime)
				{
					s_FixedAccumulator -= Time.fixedDeltaTime;
					Time.s_InFixedStep = true;
					Each("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
					Time.s_InFixedStep = false;
					s_FixedStep++;
					RunCoroutines(Phase.Fixed);
				}
			}
			RunStarts();
			Each("Update");
			RunInvokes();
			RunCoroutines(Phase.Update);
			Each("LateUpdate");
			s_InEndOfFrame = true;
			RunCoroutines(Phase.EndOfFrame);
			s_InEndOfFrame = false;
			Object.ProcessDestroyQueue();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		// Destroys every object and resets time, input, the loaded level and the loop's own state.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.All().Where(g => g.transform.parent == null).ToList())
				Object.DestroyImmediate(go);
			foreach (Object o in Object.LiveObjects().ToList())
				Object.DestroyImmediate(o);
			Object.s_DestroyQueue.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_FixedAccumulator = 0f;
			s_FixedStep = 0;
			s_InEndOfFrame = false;
			Time.Reset();
			Input.Reset();
			TouchScreenKeyboard.Reset();
			Application.Reset();
			Social.Active = null;
			LoggedExceptions.Clear();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				List<MonoBehaviour> pending = s_Behaviours.Where(b => !b.m_Started && b.m_EnableCalled && !b.m_Destroyed).ToList();
				if (pending.Count == 0)
					return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed)
						continue;
					mb.m_Started = true;
					IEnumerator routine = Messages.Send(mb, "Start") as IEnumerator;
					if (routine != null && mb.isActiveAndEnabled)
						mb.StartCoroutine(routine);
				}
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
					Messages.Send(mb, message);
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (ReferenceEquals(c.m_Owner, owner) && (which == null || which(c)))
					c.m_Done = true;
			}
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested.
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					c.m_Done = true;
					ResumeWaitingOn(c);
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_Done = true;
					return;
				}
				if (!moved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_WaitFrame = Time.frameCount;
				c.m_WaitInEndOfFrame = s_InEndOfFrame;
				c.m_WaitFixedStep = s_FixedStep;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null)
					c.m_WaitUntil = Time.time + ws.m_Seconds;
				return;
			}
		}

		// A coroutine that yielded a finished coroutine goes on at once, as in Unity.
		static void ResumeWaitingOn(Coroutine finished)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (!c.m_Done && ReferenceEquals(c.m_Wait, finished) && !c.m_Owner.m_Destroyed && c.m_Owner.m_GameObject.activeInHierarchy)
					Step(c);
			}
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame && (c.m_WaitFrame < Time.frameCount || !c.m_WaitInEndOfFrame);
			if (w is WaitForFixedUpdate)
				return phase == Phase.Fixed && s_FixedStep > c.m_WaitFixedStep;
			if (phase != Phase.Update)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is WWW)
				return ((WWW)w).isDone;
			if (Time.frameCount <= c.m_WaitFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= c.m_WaitUntil;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done)
					continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy)
				{
					c.m_Done = true;
					continue;
				}
				if (Ready(c, phase))
					Step(c);
			}
		}

		// Invoke timers

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.due = Time.time + time;
			e.rate = rate;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
			{
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
					e.cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled || Time.time < e.due)
					continue;
				if (e.owner.m_Destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.rate > 0f)
					e.due += e.rate;
				else
					e.cancelled = true;
				MethodInfo m = Messages.Find(e.owner.GetType(), e.method);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else
					Messages.Invoke(m, e.owner, null);
			}
		}

		// Calls a message on every live script (e.g. OnApplicationQuit).
		internal static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed)
					Messages.Send(mb, message);
			}
		}
	}
}
