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

	public class WaitForSecondsRealtime
	{
		internal float mSeconds;

		public WaitForSecondsRealtime(float theTime)
		{
			mSeconds = theTime;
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
