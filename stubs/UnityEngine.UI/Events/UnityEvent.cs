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
	/// <summary>
	/// A call wired in the inspector: a component's method by name, with no argument, a fixed one
	/// (an object, int, float, string or bool) or, when none is kept and the method takes one, the event's own value.
	/// </summary>
	[Serializable]
	public class PersistentCall
	{
		public Object mTarget;
		public string mMethodName;
		public bool mHasArgument;
		public object mArgument;

		internal void Invoke(object[] theEventArgs)
		{
			if (!Object.IsAlive(mTarget))
			{
				return;
			}
			System.Reflection.MethodInfo aMethod = Find(mTarget.GetType(), mMethodName, mHasArgument || theEventArgs.Length > 0 ? 1 : 0)
				?? Find(mTarget.GetType(), mMethodName, 0);
			if (aMethod == null)
			{
				Debug.LogWarning("Persistent call: no method " + mTarget.GetType().Name + "." + mMethodName);
				return;
			}
			object[] aArgs = aMethod.GetParameters().Length == 0 ? new object[0] : mHasArgument ? new object[] { mArgument } : theEventArgs;
			try
			{
				aMethod.Invoke(mTarget, aArgs);
			}
			catch (System.Reflection.TargetInvocationException aException)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(aException.InnerException).Throw();
			}
		}

		/** The public or private instance method of that name and parameter count, up the type's bases. */
		public static System.Reflection.MethodInfo Find(Type theType, string theName, int theCount)
		{
			for (Type aType = theType; aType != null; aType = aType.BaseType)
			{
				foreach (System.Reflection.MethodInfo aMethod in aType.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
					| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (aMethod.Name == theName && aMethod.GetParameters().Length == theCount && !aMethod.ContainsGenericParameters)
					{
						return aMethod;
					}
				}
			}
			return null;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		private List<PersistentCall> mPersistentCalls = new List<PersistentCall>();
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
			return mPersistentCalls[theIndex].mTarget;
		}

		/** Wires a persistent call (what the inspector keeps; a prefab's description writes it). */
		public void AddPersistentCall(PersistentCall theCall)
		{
			mPersistentCalls.Add(theCall);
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

		/** Runs the persistent calls with the event's values, and returns the runtime ones to run after them. */
		protected List<Delegate> GetCalls(params object[] theEventArgs)
		{
			foreach (PersistentCall aCall in mPersistentCalls.ToArray())
			{
				aCall.Invoke(theEventArgs);
			}
			return new List<Delegate>(mRuntimeCalls);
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
			foreach (Delegate aCall in GetCalls(theArg0))
			{
				((UnityAction<T0>)aCall)(theArg0);
			}
		}
	}
}
