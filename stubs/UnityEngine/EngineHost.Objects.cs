// The Unity stand-in's own host (no Unity counterpart): scene objects and components, their activation
// (Awake, OnEnable, OnDisable), parenting, deferred and immediate destroys, and scene switches.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		private static List<GameObject> sObjects = new List<GameObject>();
		private static List<Component> sComponents = new List<Component>();
		private static List<KeyValuePair<Object, double>> sDestroys = new List<KeyValuePair<Object, double>>();
		private static List<AsyncOperation> sSceneLoads = new List<AsyncOperation>();

		//--------------------------------------------------------------------
		// Objects and components

		internal static void Register(GameObject theObject)
		{
			sObjects.Add(theObject);
		}

		internal static List<Transform> Roots()
		{
			List<Transform> aRoots = new List<Transform>();
			foreach (GameObject aObject in sObjects)
			{
				if (ReferenceEquals(aObject.transform.mParent, null))
				{
					aRoots.Add(aObject.transform);
				}
			}
			return aRoots;
		}

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			foreach (GameObject aObject in sObjects.ToArray())
			{
				if (aObject.activeInHierarchy)
				{
					yield return aObject;
				}
			}
		}

		internal static IEnumerable<Object> FindAll(Type theType)
		{
			if (theType == typeof(GameObject))
			{
				foreach (GameObject aObject in ActiveObjects())
				{
					yield return aObject;
				}
				yield break;
			}
			foreach (Component aComponent in sComponents.ToArray())
			{
				if (theType.IsInstanceOfType(aComponent) && !aComponent.mDestroyed && aComponent.gameObject.activeInHierarchy)
				{
					yield return aComponent;
				}
			}
		}

		/** Adds the RequireComponent ones first; on a placeholder fills the null fields; Awake/OnEnable if active. */
		internal static Component AddComponent(GameObject theObject, Type theType)
		{
			if (!Object.IsAlive(theObject) || theType == null || !typeof(Component).IsAssignableFrom(theType) || theType.IsAbstract)
			{
				Debug.LogError("AddComponent: can't add '" + theType + "'");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(theType))
			{
				if (theType == typeof(RectTransform))
				{
					theObject.UseRectTransform();
				}
				return theType.IsInstanceOfType(theObject.transform) ? theObject.transform : null;
			}
			foreach (RequireComponent aRequire in theType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type aType in new Type[] { aRequire.m_Type0, aRequire.m_Type1, aRequire.m_Type2 })
				{
					if (aType != null && !aType.IsAbstract && ReferenceEquals(theObject.GetComponent(aType), null))
					{
						AddComponent(theObject, aType);
					}
				}
			}
			Component aComponent = CreateComponent(theObject, theType);
			if (ReferenceEquals(aComponent, null))
			{
				return null;
			}
			if (theObject.mFillDepth >= 0)
			{
				Fill(aComponent, theObject.mFillDepth);
			}
			if (theObject.activeInHierarchy)
			{
				ActivateComponent(aComponent);
			}
			return aComponent;
		}

		/** Constructs and attaches the component, no message yet. */
		private static Component CreateComponent(GameObject theObject, Type theType)
		{
			Component aComponent;
			try
			{
				aComponent = (Component)Activator.CreateInstance(theType, true);
			}
			catch (Exception aException)
			{
				Debug.LogException(aException is TargetInvocationException ? aException.InnerException : aException);
				return null;
			}
			aComponent.mGameObject = theObject;
			theObject.mComponents.Add(aComponent);
			if (!theObject.mIsAsset)
			{
				sComponents.Add(aComponent);
			}
			return aComponent;
		}

		private static void ActivateComponent(Component theComponent)
		{
			if (!theComponent.mAwoken)
			{
				theComponent.mAwoken = true;
				Send(theComponent, "Awake");
				if (theComponent.mDestroyed || !theComponent.gameObject.activeInHierarchy)
				{
					return;
				}
			}
			Behaviour aBehaviour = theComponent as Behaviour;
			if (ReferenceEquals(aBehaviour, null) || aBehaviour.mEnabled)
			{
				EnableComponent(theComponent);
			}
		}

		internal static void EnableComponent(Component theComponent)
		{
			if (!theComponent.mEnabledCalled)
			{
				theComponent.mEnabledCalled = true;
				Send(theComponent, "OnEnable");
			}
		}

		internal static void DisableComponent(Component theComponent)
		{
			if (theComponent.mEnabledCalled)
			{
				theComponent.mEnabledCalled = false;
				Send(theComponent, "OnDisable");
			}
		}

		/** theObject (and the active part of its tree) became active or inactive in the hierarchy. */
		internal static void ActiveChanged(GameObject theObject, bool theActive)
		{
			foreach (Component aComponent in theObject.mComponents.ToArray())
			{
				if (aComponent.mDestroyed)
				{
					continue;
				}
				if (!theActive)
				{
					DisableComponent(aComponent);
				}
				else if (theObject.activeInHierarchy)
				{
					ActivateComponent(aComponent);
				}
			}
			if (!theActive)
			{
				StopCoroutines(theObject);
			}
			foreach (Transform aChild in theObject.transform.mChildren.ToArray())
			{
				if (aChild.mGameObject.mActiveSelf && !aChild.mGameObject.mDestroyed)
				{
					ActiveChanged(aChild.mGameObject, theActive);
				}
			}
		}

		internal static void SetParent(Transform theTransform, Transform theParent, bool theWorldPositionStays)
		{
			for (Transform aUp = theParent; !ReferenceEquals(aUp, null); aUp = aUp.mParent)
			{
				if (ReferenceEquals(aUp, theTransform))
				{
					Debug.LogError("SetParent: a transform can't become a child of itself or of its children.");
					return;
				}
			}
			GameObject aObject = theTransform.mGameObject;
			bool aWasActive = aObject.activeInHierarchy;
			Vector3 aPosition = theTransform.position;
			theTransform.Link(theParent);
			if (theWorldPositionStays)
			{
				theTransform.position = aPosition;
			}
			if (aWasActive != aObject.activeInHierarchy)
			{
				ActiveChanged(aObject, !aWasActive);
			}
		}

		//--------------------------------------------------------------------
		// Destroy

		internal static void QueueDestroy(Object theObject, float theDelay)
		{
			if (Object.IsAlive(theObject))
			{
				sDestroys.Add(new KeyValuePair<Object, double>(theObject, Time.sTime + theDelay));
			}
		}

		private static void RunDestroys()
		{
			for (int aPass = 0; aPass < 10; aPass++)
			{
				List<Object> aDue = new List<Object>();
				for (int i = sDestroys.Count - 1; i >= 0; i--)
				{
					if (Time.sTime + cEpsilon >= sDestroys[i].Value)
					{
						aDue.Insert(0, sDestroys[i].Key);
						sDestroys.RemoveAt(i);
					}
				}
				if (aDue.Count == 0)
				{
					return;
				}
				foreach (Object aObject in aDue)
				{
					DestroyNow(aObject);
				}
			}
		}

		/** OnDisable (if active) then OnDestroy (if it woke) for the whole tree; destroyed objects compare equal to null. */
		internal static void DestroyNow(Object theObject)
		{
			if (!Object.IsAlive(theObject))
			{
				return;
			}
			GameObject aObject = theObject as GameObject;
			Component aComponent = theObject as Component;
			if (!ReferenceEquals(aObject, null))
			{
				if (aObject.activeInHierarchy)
				{
					ActiveChanged(aObject, false);
				}
				DestroyTree(aObject);
				aObject.transform.Link(null);
			}
			else if (aComponent is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + aComponent.name + "'.");
			}
			else if (!ReferenceEquals(aComponent, null))
			{
				DisableComponent(aComponent);
				if (aComponent.mAwoken)
				{
					Send(aComponent, "OnDestroy");
				}
				aComponent.mDestroyed = true;
				aComponent.gameObject.mComponents.Remove(aComponent);
				sComponents.Remove(aComponent);
				StopCoroutines(aComponent);
			}
			else
			{
				if (theObject is ScriptableObject)
				{
					Send(theObject, "OnDisable");
					Send(theObject, "OnDestroy");
				}
				theObject.mDestroyed = true;
			}
		}

		private static void DestroyTree(GameObject theObject)
		{
			if (theObject.mDestroying)
			{
				return;
			}
			theObject.mDestroying = true;
			foreach (Transform aChild in theObject.transform.mChildren.ToArray())
			{
				DestroyTree(aChild.mGameObject);
			}
			foreach (Component aComponent in theObject.mComponents.ToArray())
			{
				if (aComponent.mAwoken && !aComponent.mDestroyed)
				{
					Send(aComponent, "OnDestroy");
				}
				aComponent.mDestroyed = true;
				sComponents.Remove(aComponent);
			}
			StopCoroutines(theObject);
			sObjects.Remove(theObject);
			theObject.mDestroyed = true;
		}

		//--------------------------------------------------------------------
		// Scenes

		internal static AsyncOperation QueueScene(string theName, int theIndex, bool theAdditive)
		{
			AsyncOperation aOperation = new AsyncOperation();
			aOperation.mSceneName = theName;
			aOperation.mSceneIndex = theIndex;
			aOperation.mAdditive = theAdditive;
			aOperation.mReadyFrame = Time.sFrameCount + 1;
			sSceneLoads.Add(aOperation);
			return aOperation;
		}

		/** A due load destroys the root objects not marked DontDestroyOnLoad (unless additive) and reports the scene active. */
		private static void RunSceneLoads()
		{
			foreach (AsyncOperation aOperation in sSceneLoads.ToArray())
			{
				if (Time.sFrameCount < aOperation.mReadyFrame)
				{
					continue;
				}
				if (!aOperation.allowSceneActivation)
				{
					aOperation.SetProgress(0.9f, false);
					continue;
				}
				sSceneLoads.Remove(aOperation);
				if (!aOperation.mAdditive)
				{
					foreach (GameObject aObject in sObjects.ToArray())
					{
						if (ReferenceEquals(aObject.transform.mParent, null) && !aObject.mDontDestroyOnLoad)
						{
							DestroyNow(aObject);
						}
					}
					SceneManager.sActiveScene = new Scene(aOperation.mSceneName, aOperation.mSceneIndex);
				}
				aOperation.SetProgress(1.0f, true);
			}
		}
	}
}
