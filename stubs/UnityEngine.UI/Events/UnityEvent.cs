// Stand-in for UnityEngine.Events.UnityEvent, UnityEvent<T0> and UnityAction (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Holds the calls of an event: the persistent ones (wired in the inspector, kept as serialized data)
	/// and the runtime ones (added by AddListener). Invoke runs the persistent calls first, as Unity does.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> mPersistentCalls = new List<Delegate>();
		private readonly List<Delegate> mRuntimeCalls = new List<Delegate>();

		public int GetPersistentEventCount()
		{
			return mPersistentCalls.Count;
		}

		public Object GetPersistentTarget(int theIndex)
		{
			if (theIndex < 0 || theIndex >= mPersistentCalls.Count)
			{
				return null;
			}
			return mPersistentCalls[theIndex].Target as Object;
		}

		public void RemoveAllListeners()
		{
			mRuntimeCalls.Clear();
		}

		protected void AddCall(Delegate theCall)
		{
			if (theCall != null)
			{
				mRuntimeCalls.Add(theCall);
			}
		}

		protected void RemoveCall(Delegate theCall)
		{
			mRuntimeCalls.RemoveAll(delegate(Delegate theItem) { return theItem.Equals(theCall); });
		}

		protected List<Delegate> GetCalls()
		{
			List<Delegate> aCalls = new List<Delegate>(mPersistentCalls.Count + mRuntimeCalls.Count);
			aCalls.AddRange(mPersistentCalls);
			aCalls.AddRange(mRuntimeCalls);
			return aCalls;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction theCall)
		{
			AddCall(theCall);
		}

		public void RemoveListener(UnityAction theCall)
		{
			RemoveCall(theCall);
		}

		public void Invoke()
		{
			foreach (Delegate aCall in GetCalls())
			{
				((UnityAction)aCall)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> theCall)
		{
			AddCall(theCall);
		}

		public void RemoveListener(UnityAction<T0> theCall)
		{
			RemoveCall(theCall);
		}

		public void Invoke(T0 theArg0)
		{
			foreach (Delegate aCall in GetCalls())
			{
				((UnityAction<T0>)aCall)(theArg0);
			}
		}
	}
}
