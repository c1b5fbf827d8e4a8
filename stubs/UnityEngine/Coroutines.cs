// Stand-in for the Unity engine (UnityEngine): yield instructions and the coroutine that Engine resumes.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;

		internal void Step () {
			frame = Time.frameCount;
			bool more;
			// An exception thrown by the routine is kept in Engine.exceptions as well as logged,
			// and the routine then ends; Unity only logs it and stops that coroutine.
			try { more = routine.MoveNext (); } catch (Exception e) { Engine.Report (e); more = false; }
			if (done) return;
			if (!more) { done = true; owner.routines.Remove (this); return; }
			object y = routine.Current;
			if (y is IEnumerator inner) y = owner.StartCoroutine (inner);
			if (y is WaitForSeconds w) until = Time.t + w.seconds;
			wait = y;
		}

		// phase: 0 after Update, 1 after each fixed step, 2 at the end of the frame.
		internal bool Ready (int phase) {
			if (wait is WaitForFixedUpdate) return phase == 1;
			if (wait is WaitForEndOfFrame) return phase == 2;
			if (phase != 0 || frame == Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.t >= until - 1e-5;
			if (wait is AsyncOperation a) return a.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}
	}
}
