// Stand-in for Unity's coroutine types (Unity engine): YieldInstruction, Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame and AsyncOperation; EngineHost runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWaitFor;
		internal double mResumeTime;
		internal int mYieldFrame;
		internal bool mYieldAtEnd;
		internal bool mDone;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float theSeconds)
		{
			mSeconds = theSeconds;
		}
	}

	/** Like Unity's (a CustomYieldInstruction): an IEnumerator that keeps waiting until theTime unscaled seconds from its making have passed. */
	public class WaitForSecondsRealtime : IEnumerator
	{
		private readonly float mWaitUntil;

		public WaitForSecondsRealtime(float theTime)
		{
			mWaitUntil = Time.unscaledTime + theTime;
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return Time.unscaledTime < mWaitUntil;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/** A pending operation (scene load); done on the next frame. */
	public class AsyncOperation : YieldInstruction
	{
		internal int mReadyFrame;
		internal string mSceneName;
		internal int mSceneIndex;
		internal bool mAdditive;
		private bool mDone;
		private float mProgress;

		public bool isDone
		{
			get { return mDone; }
		}

		/** 0 until loaded, 0.9 while waiting for allowSceneActivation, 1 when done. */
		public float progress
		{
			get { return mProgress; }
		}

		public bool allowSceneActivation { get; set; } = true;

		internal void SetProgress(float theProgress, bool theDone)
		{
			mProgress = theProgress;
			mDone = theDone;
		}
	}
}
