// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mEnabledCalled;
		internal bool mStarted;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return ReferenceEquals(mGameObject, null) ? null : mGameObject.transform; }
		}

		public override string name
		{
			get { return ReferenceEquals(mGameObject, null) ? base.name : mGameObject.name; }
			set
			{
				if (ReferenceEquals(mGameObject, null))
				{
					base.name = value;
				}
				else
				{
					mGameObject.name = value;
				}
			}
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public bool CompareTag(string theTag)
		{
			return mGameObject.CompareTag(theTag);
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(Type theType)
		{
			return mGameObject.GetComponent(theType);
		}

		public Component GetComponent(string theTypeName)
		{
			return mGameObject.GetComponent(theTypeName);
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return mGameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool theIncludeInactive)
		{
			return mGameObject.GetComponentInChildren<T>(theIncludeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return mGameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool theIncludeInactive)
		{
			return mGameObject.GetComponentsInChildren<T>(theIncludeInactive);
		}

		public void GetComponentsInChildren<T>(bool theIncludeInactive, List<T> theResult)
		{
			mGameObject.GetComponentsInChildren<T>(theIncludeInactive, theResult);
		}

		public T GetComponentInParent<T>()
		{
			return mGameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string theMethodName)
		{
			mGameObject.SendMessage(theMethodName, null);
		}

		public void SendMessage(string theMethodName, object theValue)
		{
			mGameObject.SendMessage(theMethodName, theValue);
		}

		public void SendMessageUpwards(string theMethodName)
		{
			mGameObject.SendMessageUpwards(theMethodName, null);
		}

		public void SendMessageUpwards(string theMethodName, object theValue)
		{
			mGameObject.SendMessageUpwards(theMethodName, theValue);
		}
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		/** Switching it on an active object sends OnEnable/OnDisable. */
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
				{
					return;
				}
				mEnabled = value;
				if (mAwoken && !mDestroyed && gameObject.activeInHierarchy)
				{
					if (value)
					{
						EngineHost.EnableComponent(this);
					}
					else
					{
						EngineHost.DisableComponent(this);
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mEnabled && !mDestroyed && !ReferenceEquals(gameObject, null) && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/** Runs theRoutine until its first yield now, then after each Update; stops when the object is deactivated or destroyed. */
		public Coroutine StartCoroutine(IEnumerator theRoutine)
		{
			return EngineHost.StartCoroutine(this, theRoutine, null);
		}

		public Coroutine StartCoroutine(string theMethodName)
		{
			return StartCoroutine(theMethodName, null);
		}

		public Coroutine StartCoroutine(string theMethodName, object theValue)
		{
			object aRoutine = EngineHost.CallByName(this, theMethodName, theValue);
			if (!(aRoutine is IEnumerator))
			{
				Debug.LogError("Coroutine '" + theMethodName + "' couldn't be started!");
				return null;
			}
			return EngineHost.StartCoroutine(this, (IEnumerator)aRoutine, theMethodName);
		}

		public void StopCoroutine(Coroutine theRoutine)
		{
			if (!ReferenceEquals(theRoutine, null))
			{
				theRoutine.mDone = true;
			}
		}

		public void StopCoroutine(IEnumerator theRoutine)
		{
			if (theRoutine != null)
			{
				EngineHost.StopCoroutines(this, theRoutine, null);
			}
		}

		public void StopCoroutine(string theMethodName)
		{
			if (theMethodName != null)
			{
				EngineHost.StopCoroutines(this, null, theMethodName);
			}
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null, null);
		}

		/** Calls the method named theMethodName after theTime seconds of game time. */
		public void Invoke(string theMethodName, float theTime)
		{
			EngineHost.Invoke(this, theMethodName, theTime);
		}
	}
}
