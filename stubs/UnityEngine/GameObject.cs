// Stand-in for UnityEngine.GameObject (Unity engine): a named holder of components in the scene hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mIsAsset;
		internal bool mDontDestroyOnLoad;
		internal bool mDestroying;
		internal int mFillDepth = -1;
		private Transform mTransform;
		private string mTag = "Untagged";

		public GameObject() : this("New Game Object", false, false)
		{
		}

		public GameObject(string theName) : this(theName, false, false)
		{
		}

		public GameObject(string theName, params Type[] theComponents) : this(theName, false, false)
		{
			if (theComponents != null)
			{
				foreach (Type aType in theComponents)
				{
					AddComponent(aType);
				}
			}
		}

		/** theAsset: a prefab outside the scene (no messages); theRect: carries a RectTransform. */
		internal GameObject(string theName, bool theAsset, bool theRect)
		{
			name = theName;
			mIsAsset = theAsset;
			mTransform = theRect ? new RectTransform() : new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!theAsset)
			{
				EngineHost.Register(this);
			}
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer { get; set; }

		public string tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public bool CompareTag(string theTag)
		{
			return mTag == theTag;
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed || mIsAsset || !mActiveSelf)
				{
					return false;
				}
				Transform aParent = mTransform.mParent;
				return ReferenceEquals(aParent, null) || aParent.mGameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value || mDestroyed)
			{
				return;
			}
			bool aWasActive = activeInHierarchy;
			mActiveSelf = value;
			if (aWasActive != activeInHierarchy)
			{
				EngineHost.ActiveChanged(this, !aWasActive);
			}
		}

		/** Swaps the plain Transform for a RectTransform (AddComponent<RectTransform>), keeping place and links. */
		internal void UseRectTransform()
		{
			if (mTransform is RectTransform)
			{
				return;
			}
			RectTransform aRect = new RectTransform();
			aRect.mGameObject = this;
			aRect.CopyFrom(mTransform);
			aRect.mParent = mTransform.mParent;
			aRect.mChildren = mTransform.mChildren;
			foreach (Transform aChild in aRect.mChildren)
			{
				aChild.mParent = aRect;
			}
			if (!ReferenceEquals(aRect.mParent, null))
			{
				List<Transform> aSiblings = aRect.mParent.mChildren;
				aSiblings[aSiblings.IndexOf(mTransform)] = aRect;
			}
			mComponents[0] = aRect;
			mTransform.mDestroyed = true;
			mTransform = aRect;
		}

		//--------------------------------------------------------------------
		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type theType)
		{
			return EngineHost.AddComponent(this, theType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type theType)
		{
			foreach (Component aComponent in mComponents)
			{
				if (theType.IsInstanceOfType(aComponent) && !aComponent.mDestroyed)
				{
					return aComponent;
				}
			}
			return null;
		}

		public Component GetComponent(string theTypeName)
		{
			foreach (Component aComponent in mComponents)
			{
				if ((aComponent.GetType().Name == theTypeName || aComponent.GetType().FullName == theTypeName) && !aComponent.mDestroyed)
				{
					return aComponent;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> aResult = new List<T>();
			Collect(aResult, false, true);
			return aResult.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool theIncludeInactive)
		{
			List<T> aResult = new List<T>();
			Collect(aResult, !theIncludeInactive, false);
			return aResult.Count > 0 ? aResult[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool theIncludeInactive)
		{
			List<T> aResult = new List<T>();
			Collect(aResult, !theIncludeInactive, false);
			return aResult.ToArray();
		}

		public void GetComponentsInChildren<T>(bool theIncludeInactive, List<T> theResult)
		{
			theResult.Clear();
			Collect(theResult, !theIncludeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform aTransform = mTransform; !ReferenceEquals(aTransform, null); aTransform = aTransform.mParent)
			{
				T aComponent = aTransform.mGameObject.GetComponent<T>();
				if (aComponent != null)
				{
					return aComponent;
				}
			}
			return default(T);
		}

		/** Depth-first: this object's components then each child's; theActiveOnly skips inactive objects (activeSelf down the tree). */
		private void Collect<T>(List<T> theResult, bool theActiveOnly, bool theSelfOnly)
		{
			if (mDestroyed || (theActiveOnly && !mActiveSelf))
			{
				return;
			}
			foreach (Component aComponent in mComponents)
			{
				if (aComponent is T && !aComponent.mDestroyed)
				{
					theResult.Add((T)(object)aComponent);
				}
			}
			if (!theSelfOnly)
			{
				foreach (Transform aChild in mTransform.mChildren.ToArray())
				{
					aChild.mGameObject.Collect(theResult, theActiveOnly, false);
				}
			}
		}

		//--------------------------------------------------------------------
		// Messages sent by name (all components, enabled or not, like Unity)

		public void SendMessage(string theMethodName)
		{
			SendMessage(theMethodName, null);
		}

		public void SendMessage(string theMethodName, object theValue)
		{
			if (!EngineHost.SendMessage(this, theMethodName, theValue))
			{
				Debug.LogError("SendMessage " + theMethodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string theMethodName)
		{
			SendMessageUpwards(theMethodName, null);
		}

		public void SendMessageUpwards(string theMethodName, object theValue)
		{
			bool aReceived = false;
			for (Transform aTransform = mTransform; !ReferenceEquals(aTransform, null); aTransform = aTransform.mParent)
			{
				aReceived |= EngineHost.SendMessage(aTransform.mGameObject, theMethodName, theValue);
			}
			if (!aReceived)
			{
				Debug.LogError("SendMessage " + theMethodName + " has no receiver!");
			}
		}

		//--------------------------------------------------------------------
		// Scene queries (active objects only, like Unity)

		/** Finds an active object by name, or by a path "Parent/Child" matched from its end. */
		public static GameObject Find(string theName)
		{
			foreach (GameObject aObject in EngineHost.ActiveObjects())
			{
				if (aObject.HasPath(theName))
				{
					return aObject;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string theTag)
		{
			List<GameObject> aResult = new List<GameObject>();
			foreach (GameObject aObject in EngineHost.ActiveObjects())
			{
				if (aObject.mTag == theTag)
				{
					aResult.Add(aObject);
				}
			}
			return aResult.ToArray();
		}

		internal bool HasPath(string thePath)
		{
			string[] aParts = thePath.Trim('/').Split('/');
			Transform aTransform = mTransform;
			for (int i = aParts.Length - 1; i >= 0; i--)
			{
				if (ReferenceEquals(aTransform, null) || aTransform.mGameObject.name != aParts[i])
				{
					return false;
				}
				aTransform = aTransform.mParent;
			}
			return !thePath.StartsWith("/") || ReferenceEquals(aTransform, null);
		}
	}
}
