// The Unity stand-in's own host (no Unity counterpart): coroutines and Invoke.
// A coroutine runs to its first yield when started, then resumes after Update once what it waits for is
// over (null: next frame; WaitForSeconds: game time; WaitForEndOfFrame: after OnGUI; a Coroutine or an
// AsyncOperation: when done); a yielded IEnumerator runs nested. Deactivating or destroying the owner stops it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		private sealed class Invocation
		{
			public MonoBehaviour mOwner;
			public string mName;
			public double mTime;
		}

		private static List<Coroutine> sCoroutines = new List<Coroutine>();
		private static List<Invocation> sInvokes = new List<Invocation>();
		private static bool sAtEndOfFrame;

		internal static Coroutine StartCoroutine(MonoBehaviour theOwner, IEnumerator theRoutine, string theMethodName)
		{
			if (theRoutine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null.");
				return null;
			}
			if (!theOwner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + theOwner.name + "' is inactive!");
				return null;
			}
			Coroutine aCoroutine = new Coroutine();
			aCoroutine.mOwner = theOwner;
			aCoroutine.mRoutine = theRoutine;
			aCoroutine.mMethodName = theMethodName;
			aCoroutine.mStack.Push(theRoutine);
			sCoroutines.Add(aCoroutine);
			Step(aCoroutine);
			return aCoroutine;
		}

		/** Runs the routine to its next yield; a yielded IEnumerator runs nested at once. */
		private static void Step(Coroutine theCoroutine)
		{
			while (!theCoroutine.mDone)
			{
				IEnumerator aTop = theCoroutine.mStack.Peek();
				bool aMoved;
				try
				{
					aMoved = aTop.MoveNext();
				}
				catch (Exception aException)
				{
					Debug.LogException(aException);
					theCoroutine.mDone = true;
					return;
				}
				if (theCoroutine.mDone)
				{
					return;
				}
				if (!aMoved)
				{
					theCoroutine.mStack.Pop();
					theCoroutine.mDone = theCoroutine.mStack.Count == 0;
					continue;
				}
				object aYield = aTop.Current;
				if (aYield is IEnumerator)
				{
					theCoroutine.mStack.Push((IEnumerator)aYield);
					continue;
				}
				theCoroutine.mWaitFor = aYield;
				theCoroutine.mYieldFrame = Time.sFrameCount;
				theCoroutine.mYieldAtEnd = sAtEndOfFrame;
				if (aYield is WaitForSeconds)
				{
					theCoroutine.mResumeTime = Time.sTime + ((WaitForSeconds)aYield).mSeconds;
				}
				return;
			}
		}

		private static bool IsReady(Coroutine theCoroutine, bool theEndOfFrame)
		{
			object aWait = theCoroutine.mWaitFor;
			if (aWait is WaitForEndOfFrame)
			{
				return theEndOfFrame && !(theCoroutine.mYieldAtEnd && theCoroutine.mYieldFrame == Time.sFrameCount);
			}
			if (theEndOfFrame || theCoroutine.mYieldFrame == Time.sFrameCount)
			{
				return false;
			}
			if (aWait is WaitForSeconds)
			{
				return Time.sTime + cEpsilon >= theCoroutine.mResumeTime;
			}
			if (aWait is Coroutine)
			{
				return ((Coroutine)aWait).mDone;
			}
			if (aWait is AsyncOperation)
			{
				return ((AsyncOperation)aWait).isDone;
			}
			return true;
		}

		private static void RunCoroutines(bool theEndOfFrame)
		{
			sAtEndOfFrame = theEndOfFrame;
			foreach (Coroutine aCoroutine in sCoroutines.ToArray())
			{
				if (!aCoroutine.mDone && IsReady(aCoroutine, theEndOfFrame))
				{
					Step(aCoroutine);
				}
			}
			sCoroutines.RemoveAll(aCoroutine => aCoroutine.mDone);
			sAtEndOfFrame = false;
		}

		internal static void StopCoroutines(MonoBehaviour theOwner, IEnumerator theRoutine, string theMethodName)
		{
			foreach (Coroutine aCoroutine in sCoroutines)
			{
				if (ReferenceEquals(aCoroutine.mOwner, theOwner) && (theRoutine == null || aCoroutine.mRoutine == theRoutine)
					&& (theMethodName == null || aCoroutine.mMethodName == theMethodName))
				{
					aCoroutine.mDone = true;
				}
			}
		}

		private static void StopCoroutines(Component theOwner)
		{
			if (theOwner is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)theOwner, null, null);
			}
			sInvokes.RemoveAll(aInvoke => ReferenceEquals(aInvoke.mOwner, theOwner));
		}

		private static void StopCoroutines(GameObject theObject)
		{
			foreach (Coroutine aCoroutine in sCoroutines)
			{
				if (ReferenceEquals(aCoroutine.mOwner.gameObject, theObject))
				{
					aCoroutine.mDone = true;
				}
			}
		}

		internal static void Invoke(MonoBehaviour theOwner, string theMethodName, float theTime)
		{
			Invocation aInvoke = new Invocation();
			aInvoke.mOwner = theOwner;
			aInvoke.mName = theMethodName;
			aInvoke.mTime = Time.sTime + theTime;
			sInvokes.Add(aInvoke);
		}

		private static void RunInvokes()
		{
			foreach (Invocation aInvoke in sInvokes.ToArray())
			{
				if (Time.sTime + cEpsilon >= aInvoke.mTime && sInvokes.Remove(aInvoke) && !aInvoke.mOwner.mDestroyed)
				{
					bool aFound;
					CallByName(aInvoke.mOwner, aInvoke.mName, null, out aFound);
					if (!aFound)
					{
						Debug.LogError("Trying to Invoke method: " + aInvoke.mOwner.GetType().Name + "." + aInvoke.mName + " couldn't be called.");
					}
				}
			}
		}
	}
}
