// Stand-in for Unity's coroutine scheduler: yield null, WaitForSeconds(Realtime), WaitForEndOfFrame,
// nested IEnumerators, Coroutines, AsyncOperations and CustomYieldInstructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal object waiting;
		internal float resumeAt;
		internal int waitFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Yielding this resumes at the next regular tick without waiting for a fixed step, because
	/// Ready treats it like any unlisted object. Unity resumes it after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool doneFlag;
		bool completedRaised;
		Action<AsyncOperation> onCompleted;
		public virtual bool isDone => doneFlag;
		/// <summary>
		/// Unless a subclass overrides it, progress is only 0 or 1 here, while Unity reports
		/// intermediate progress while loading.
		/// </summary>
		public virtual float progress => isDone ? 1f : 0f;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed
		{
			add { if (completedRaised) value(this); else { onCompleted += value; Coroutines.Watch(this); } }
			remove => onCompleted -= value;
		}
		internal void RaiseCompleted()
		{
			if (completedRaised) return;
			completedRaised = true;
			onCompleted?.Invoke(this);
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<AsyncOperation> watched = new List<AsyncOperation>();

		internal static void Watch(AsyncOperation op) { if (!watched.Contains(op)) watched.Add(op); }

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		public static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
		{
			foreach (Coroutine c in running.Where(c => c.owner == owner && (c == co || (routine != null && c.root == routine))).ToList()) Finish(c);
		}
		public static void StopByName(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in running.Where(c => c.owner == owner && c.root.GetType().Name.Contains("<" + name + ">")).ToList()) Finish(c);
		}
		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running.Where(c => c.owner == owner).ToList()) Finish(c);
		}
		static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

		/// <summary>Resumes coroutines whose wait is over; endOfFrame selects the WaitForEndOfFrame ones.</summary>
		public static void Tick(bool endOfFrame)
		{
			foreach (AsyncOperation op in watched.Where(o => o.isDone).ToList()) { watched.Remove(op); Engine.Safe(op.RaiseCompleted); }
			foreach (Coroutine c in running.ToList())
			{
				if (c.done) continue;
				if (c.owner == null) { Finish(c); continue; }
				if ((c.waiting is WaitForEndOfFrame) != endOfFrame) continue;
				if (Ready(c)) Advance(c);
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.waiting)
			{
				case null: return Time.frameCount > c.waitFrame;
				case WaitForSeconds _: return Time.time >= c.resumeAt;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.done) return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				c.waiting = y;
				c.waitFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				if (y is AsyncOperation op) Watch(op);
				return;
			}
		}
	}
}
