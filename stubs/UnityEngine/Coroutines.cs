// Stand-in for the engine's coroutines: YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	/// <summary>A running routine: nested IEnumerators run inside it; it waits on what it yields.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		int yieldFrame;
		double resumeTime;
		internal bool done;

		internal Coroutine(IEnumerator routine) { stack.Push(routine); }

		internal bool Ready()
		{
			if (Time.frameCount <= yieldFrame) return false;
			if (waitingOn is WaitForSeconds) return Time.timeD + 1e-6 >= resumeTime;
			// Unlike Unity, where frames keep running while a WWW loads, this stub blocks the
			// frame for up to ten seconds waiting for the reply.
			if (waitingOn is WWW www) { www.Wait(); return www.isDone; }
			if (waitingOn is AsyncOperation op) return op.isDone;
			if (waitingOn is Coroutine c) return c.done;
			return true;
		}

		// Runs until the next yield that waits, or the end.
		internal void Resume()
		{
			while (!done)
			{
				if (stack.Count == 0) { done = true; return; }
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object yielded = top.Current;
				if (yielded is IEnumerator nested) { stack.Push(nested); continue; }
				waitingOn = yielded;
				yieldFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait) resumeTime = Time.timeD + wait.seconds;
				return;
			}
		}
	}
}
