// The Unity stand-in's own host (no Unity counterpart): the frame loop that player/ and tests drive.
// Keeps the scene objects, sends Unity's messages by reflection (private methods too), runs coroutines,
// Invoke, deferred Destroy, scene switches and quitting. Time advances by FrameStep each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public const float FrameStep = 1.0f / 60.0f;
		private const double cEpsilon = 1e-5;
		private const BindingFlags cDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static bool sQuitRequested;

		/** True once Application.Quit has run its frame out: Frame and Run do nothing more. */
		public static bool IsQuitting { get; private set; }

		/** The editor's edit mode (not playing): Application.isPlaying is false and only [ExecuteInEditMode] scripts get messages. Reset ends it. */
		public static bool EditMode { get; set; }

		//--------------------------------------------------------------------
		// The loop

		/** One frame: input lines, Start, FixedUpdate, trigger messages, Update, coroutines, Invoke, LateUpdate, OnGUI,
		    end-of-frame coroutines, destroys, scene switches, quit, then Time advances. */
		public static void Frame()
		{
			if (IsQuitting)
			{
				return;
			}
			Time.sFrameCount++;
			Input.NextFrame();
			ApplyLines();
			Component[] aComponents = sComponents.ToArray();
			foreach (Component aComponent in aComponents)
			{
				if (CanRun(aComponent) && !aComponent.mStarted)
				{
					aComponent.mStarted = true;
					IEnumerator aRoutine = Send(aComponent, "Start") as IEnumerator;
					if (aRoutine != null && aComponent is MonoBehaviour)
					{
						StartCoroutine((MonoBehaviour)aComponent, aRoutine, null);
					}
				}
			}
			SendAll(aComponents, "FixedUpdate");
			RunTriggers(aComponents);
			SendAll(aComponents, "Update");
			RunCoroutines(false);
			RunInvokes();
			SendAll(aComponents, "LateUpdate");
			GUI.BeginFrame();
			SendAll(aComponents, "OnGUI");
			RunCoroutines(true);
			RunDestroys();
			RunSceneLoads();
			if (sQuitRequested)
			{
				Quit();
			}
			Time.sTime += FrameStep * Time.timeScale;
			Time.sUnscaledTime += FrameStep;
			sCommands.Clear();
		}

		public static void Run(int theFrames)
		{
			for (int i = 0; i < theFrames && !IsQuitting; i++)
			{
				Frame();
			}
		}

		/** Destroys every object and clears all state: time, input, commands, scene, quitting, the data paths read. */
		public static void Reset()
		{
			for (int aPass = 0; aPass < 10 && sObjects.Count > 0; aPass++)
			{
				foreach (GameObject aObject in sObjects.ToArray())
				{
					if (ReferenceEquals(aObject.transform.mParent, null))
					{
						DestroyNow(aObject);
					}
				}
			}
			sObjects.Clear();
			sComponents.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sDestroys.Clear();
			sSceneLoads.Clear();
			sPending.Clear();
			sCommands.Clear();
			sTouching.Clear();
			sWaitFrames = 0;
			sPlaced = null;
			Input.Clear();
			Random.Reset();
			Resources.Clear();
			Application.ResetPaths();
			Time.sTime = 0.0;
			Time.sUnscaledTime = 0.0;
			Time.sFrameCount = 0;
			Time.timeScale = 1.0f;
			Time.fixedDeltaTime = 0.02f;
			SceneManager.sActiveScene = default(Scene);
			sQuitRequested = false;
			IsQuitting = false;
			EditMode = false;
		}

		internal static void RequestQuit()
		{
			sQuitRequested = true;
		}

		private static void Quit()
		{
			foreach (Component aComponent in sComponents.ToArray())
			{
				if (Object.IsAlive(aComponent))
				{
					Send(aComponent, "OnApplicationQuit");
				}
			}
			foreach (GameObject aObject in sObjects.ToArray())
			{
				if (ReferenceEquals(aObject.transform.mParent, null))
				{
					DestroyNow(aObject);
				}
			}
			IsQuitting = true;
		}

		//--------------------------------------------------------------------
		// Messages

		private static bool CanRun(Component theComponent)
		{
			return theComponent.mEnabledCalled && !theComponent.mDestroyed;
		}

		private static void SendAll(Component[] theComponents, string theMessage)
		{
			foreach (Component aComponent in theComponents)
			{
				if (CanRun(aComponent) && aComponent.mStarted)
				{
					Send(aComponent, theMessage);
				}
			}
		}

		/** Finds a parameterless method of that name declared by the type or a base below Component/ScriptableObject. */
		private static MethodInfo FindMessage(Type theType, string theName)
		{
			Dictionary<string, MethodInfo> aTable;
			if (!sMessages.TryGetValue(theType, out aTable))
			{
				aTable = new Dictionary<string, MethodInfo>();
				sMessages[theType] = aTable;
			}
			MethodInfo aMethod;
			if (!aTable.TryGetValue(theName, out aMethod))
			{
				for (Type aType = theType; aMethod == null && IsUserType(aType); aType = aType.BaseType)
				{
					aMethod = aType.GetMethod(theName, cDeclared, null, Type.EmptyTypes, null);
				}
				aTable[theName] = aMethod;
			}
			return aMethod;
		}

		private static bool IsUserType(Type theType)
		{
			return theType != null && theType != typeof(MonoBehaviour) && theType != typeof(Behaviour) && theType != typeof(Component)
				&& theType != typeof(ScriptableObject) && theType != typeof(Object) && theType != typeof(object);
		}

		/** Sends a Unity message; exceptions are logged like Unity does. Returns what the method returned. */
		internal static object Send(Object theTarget, string theMessage)
		{
			if (EditMode && theTarget is MonoBehaviour && !theTarget.GetType().IsDefined(typeof(ExecuteInEditMode), true))
			{
				return null;
			}
			MethodInfo aMethod = FindMessage(theTarget.GetType(), theMessage);
			return aMethod == null ? null : Call(aMethod, theTarget, null);
		}

		private static object Call(MethodInfo theMethod, object theTarget, object[] theArgs)
		{
			try
			{
				return theMethod.Invoke(theTarget, BindingFlags.DoNotWrapExceptions, null, theArgs, null);
			}
			catch (Exception aException)
			{
				Debug.LogException(aException);
				return null;
			}
		}

		/** A method with no parameter or one (given theValue), found by name through the base types. */
		private static MethodInfo FindByName(Type theType, string theName, int theParameters)
		{
			for (Type aType = theType; IsUserType(aType); aType = aType.BaseType)
			{
				foreach (MethodInfo aMethod in aType.GetMethods(cDeclared))
				{
					if (aMethod.Name == theName && aMethod.GetParameters().Length == theParameters)
					{
						return aMethod;
					}
				}
			}
			return null;
		}

		/** Calls a method by name (StartCoroutine(string), Invoke, SendMessage): with theValue when it takes one. */
		internal static object CallByName(object theTarget, string theName, object theValue)
		{
			bool aFound;
			return CallByName(theTarget, theName, theValue, out aFound);
		}

		private static object CallByName(object theTarget, string theName, object theValue, out bool theFound)
		{
			MethodInfo aMethod = FindByName(theTarget.GetType(), theName, theValue == null ? 0 : 1);
			if (aMethod == null)
			{
				aMethod = FindByName(theTarget.GetType(), theName, theValue == null ? 1 : 0);
			}
			theFound = aMethod != null;
			if (!theFound)
			{
				return null;
			}
			return Call(aMethod, theTarget, aMethod.GetParameters().Length == 0 ? null : new object[] { theValue });
		}

		internal static bool SendMessage(GameObject theObject, string theName, object theValue)
		{
			bool aReceived = false;
			foreach (Component aComponent in theObject.mComponents.ToArray())
			{
				if (aComponent is MonoBehaviour && !aComponent.mDestroyed)
				{
					bool aFound;
					CallByName(aComponent, theName, theValue, out aFound);
					aReceived |= aFound;
				}
			}
			return aReceived;
		}
	}
}
