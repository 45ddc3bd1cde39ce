// Stand-in for UnityEngine.Object (Unity engine): the base of every engine object; destroyed objects compare equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		private static int sNextInstanceId;

		private string mName;
		private int mInstanceId = ++sNextInstanceId;
		internal bool mDestroyed;

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return mInstanceId;
		}

		/** A field-by-field copy with its own id (Instantiate of a plain asset). */
		internal Object CloneShallow()
		{
			Object aCopy = (Object)MemberwiseClone();
			aCopy.mInstanceId = ++sNextInstanceId;
			aCopy.mName = mName + "(Clone)";
			return aCopy;
		}

		internal static bool IsAlive(Object theObject)
		{
			return !ReferenceEquals(theObject, null) && !theObject.mDestroyed;
		}

		public static implicit operator bool(Object theObject)
		{
			return IsAlive(theObject);
		}

		public static bool operator ==(Object theLeft, Object theRight)
		{
			bool aLeftAlive = IsAlive(theLeft);
			bool aRightAlive = IsAlive(theRight);
			if (!aLeftAlive || !aRightAlive)
			{
				return aLeftAlive == aRightAlive;
			}
			return ReferenceEquals(theLeft, theRight);
		}

		public static bool operator !=(Object theLeft, Object theRight)
		{
			return !(theLeft == theRight);
		}

		public override bool Equals(object theOther)
		{
			if (theOther != null && !(theOther is Object))
			{
				return false;
			}
			return this == (Object)theOther;
		}

		public override int GetHashCode()
		{
			return mInstanceId;
		}

		public override string ToString()
		{
			return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
		}

		//--------------------------------------------------------------------
		// Instantiate: a GameObject (or a component's GameObject) is cloned with its whole tree,
		// component fields copied and references inside the tree remapped (see EngineHost.Clone).

		public static T Instantiate<T>(T theOriginal) where T : Object
		{
			return (T)EngineHost.Clone(theOriginal, null, false, false, default(Vector3), Quaternion.identity);
		}

		public static T Instantiate<T>(T theOriginal, Transform theParent) where T : Object
		{
			return (T)EngineHost.Clone(theOriginal, theParent, false, false, default(Vector3), Quaternion.identity);
		}

		public static T Instantiate<T>(T theOriginal, Transform theParent, bool theWorldPositionStays) where T : Object
		{
			return (T)EngineHost.Clone(theOriginal, theParent, theWorldPositionStays, false, default(Vector3), Quaternion.identity);
		}

		public static T Instantiate<T>(T theOriginal, Vector3 thePosition, Quaternion theRotation) where T : Object
		{
			return (T)EngineHost.Clone(theOriginal, null, false, true, thePosition, theRotation);
		}

		public static T Instantiate<T>(T theOriginal, Vector3 thePosition, Quaternion theRotation, Transform theParent) where T : Object
		{
			return (T)EngineHost.Clone(theOriginal, theParent, false, true, thePosition, theRotation);
		}

		//--------------------------------------------------------------------
		// Destroy happens at the end of the frame (or after theDelay seconds); DestroyImmediate at once.

		public static void Destroy(Object theObject)
		{
			EngineHost.QueueDestroy(theObject, 0.0f);
		}

		public static void Destroy(Object theObject, float theDelay)
		{
			EngineHost.QueueDestroy(theObject, theDelay);
		}

		public static void DestroyImmediate(Object theObject)
		{
			EngineHost.DestroyNow(theObject);
		}

		public static void DestroyImmediate(Object theObject, bool theAllowDestroyingAssets)
		{
			EngineHost.DestroyNow(theObject);
		}

		public static void DontDestroyOnLoad(Object theTarget)
		{
			GameObject aObject = theTarget as GameObject;
			if (ReferenceEquals(aObject, null) && theTarget is Component)
			{
				aObject = ((Component)theTarget).gameObject;
			}
			if (!IsAlive(aObject))
			{
				return;
			}
			if (!ReferenceEquals(aObject.transform.parent, null))
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			aObject.mDontDestroyOnLoad = true;
		}

		//--------------------------------------------------------------------
		// Only components on active scene objects are found, like Unity.

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type theType)
		{
			foreach (Object aObject in EngineHost.FindAll(theType))
			{
				return aObject;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> aResult = new List<T>();
			foreach (Object aObject in EngineHost.FindAll(typeof(T)))
			{
				aResult.Add((T)aObject);
			}
			return aResult.ToArray();
		}
	}
}
