// The Unity stand-in's own host (no Unity counterpart): Instantiate's cloning and the placeholder filling.
// Clone copies a GameObject tree with its components: the game's serialized fields (public or [SerializeField],
// [Serializable] classes and lists deep) and every field of the stand-ins' own types; references into the
// cloned tree are remapped to the copies, like Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		private const int cMaxFillDepth = 3;
		private const int cMaxCopyDepth = 8;

		internal static Object Clone(Object theOriginal, Transform theParent, bool theWorldPositionStays, bool theHasPosition, Vector3 thePosition, Quaternion theRotation)
		{
			if (!Object.IsAlive(theOriginal))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject aSource = theOriginal as GameObject;
			if (ReferenceEquals(aSource, null) && theOriginal is Component)
			{
				aSource = ((Component)theOriginal).gameObject;
			}
			if (ReferenceEquals(aSource, null))
			{
				return theOriginal.CloneShallow();
			}
			Dictionary<object, object> aMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> aSources = new List<Component>();
			GameObject aRoot = CloneTree(aSource, aMap, aSources);
			aRoot.name = aSource.name + "(Clone)";
			foreach (Component aComponent in aSources)
			{
				object aCopy;
				if (aMap.TryGetValue(aComponent, out aCopy))
				{
					CopyComponent(aComponent, (Component)aCopy, aMap);
				}
			}
			Transform aTransform = aRoot.transform;
			aTransform.Link(theParent);
			if (theHasPosition)
			{
				aTransform.position = thePosition;
				aTransform.rotation = theRotation;
			}
			else if (ReferenceEquals(theParent, null) || theWorldPositionStays)
			{
				aTransform.position = aSource.transform.position;
			}
			if (aRoot.activeInHierarchy)
			{
				ActiveChanged(aRoot, true);
			}
			object aResult;
			return aMap.TryGetValue(theOriginal, out aResult) ? (Object)aResult : aRoot;
		}

		/** The objects, transforms and components of the tree, constructed without messages. */
		private static GameObject CloneTree(GameObject theSource, Dictionary<object, object> theMap, List<Component> theSources)
		{
			GameObject aCopy = new GameObject(theSource.name, false, theSource.transform is RectTransform);
			aCopy.mActiveSelf = theSource.mActiveSelf;
			aCopy.mFillDepth = theSource.mFillDepth;
			aCopy.layer = theSource.layer;
			aCopy.tag = theSource.tag;
			aCopy.transform.CopyFrom(theSource.transform);
			theMap[theSource] = aCopy;
			theMap[theSource.transform] = aCopy.transform;
			foreach (Component aComponent in theSource.mComponents.ToArray())
			{
				if (!(aComponent is Transform) && !aComponent.mDestroyed)
				{
					Component aNew = CreateComponent(aCopy, aComponent.GetType());
					if (!ReferenceEquals(aNew, null))
					{
						theMap[aComponent] = aNew;
						theSources.Add(aComponent);
					}
				}
			}
			foreach (Transform aChild in theSource.transform.mChildren.ToArray())
			{
				if (!aChild.mGameObject.mDestroyed)
				{
					CloneTree(aChild.mGameObject, theMap, theSources).transform.Link(aCopy.transform);
				}
			}
			return aCopy;
		}

		private static void CopyComponent(Component theSource, Component theCopy, Dictionary<object, object> theMap)
		{
			for (Type aType = theSource.GetType(); IsUserType(aType); aType = aType.BaseType)
			{
				CopyFields(aType, theSource, theCopy, theMap, 0);
			}
			if (theSource is Behaviour)
			{
				((Behaviour)theCopy).mEnabled = ((Behaviour)theSource).mEnabled;
			}
		}

		private static bool IsStandIn(Type theType)
		{
			return theType.Assembly == typeof(Object).Assembly;
		}

		private static bool IsSystem(Type theType)
		{
			return theType.Assembly == typeof(object).Assembly || (theType.Namespace != null && theType.Namespace.StartsWith("System"));
		}

		/** Unity serializes public fields and [SerializeField] ones, not readonly or [NonSerialized]. */
		private static bool IsSerialized(FieldInfo theField)
		{
			return !theField.IsInitOnly && !theField.IsNotSerialized && (theField.IsPublic || theField.IsDefined(typeof(SerializeField), true));
		}

		private static void CopyFields(Type theType, object theSource, object theCopy, Dictionary<object, object> theMap, int theDepth)
		{
			bool aAll = IsStandIn(theType);
			foreach (FieldInfo aField in theType.GetFields(cDeclared))
			{
				object aValue;
				if ((aAll || IsSerialized(aField)) && CopyValue(aField.GetValue(theSource), theMap, theDepth, out aValue))
				{
					aField.SetValue(theCopy, aValue);
				}
			}
		}

		/** False when the value is not copied (the copy keeps what its constructor gave). */
		private static bool CopyValue(object theValue, Dictionary<object, object> theMap, int theDepth, out object theCopy)
		{
			theCopy = theValue;
			if (theValue == null || theValue is string || theValue.GetType().IsValueType)
			{
				return true;
			}
			if (theValue is Object)
			{
				object aMapped;
				if (theMap.TryGetValue(theValue, out aMapped))
				{
					theCopy = aMapped;
				}
				return true;
			}
			Type aType = theValue.GetType();
			if (theValue is Delegate || theDepth >= cMaxCopyDepth)
			{
				return false;
			}
			if (theValue is Array)
			{
				Array aSource = (Array)theValue;
				bool aSkip = typeof(Delegate).IsAssignableFrom(aType.GetElementType());
				Array aArray = Array.CreateInstance(aType.GetElementType(), aSkip ? 0 : aSource.Length);
				for (int i = 0; i < aArray.Length; i++)
				{
					object aItem;
					if (CopyValue(aSource.GetValue(i), theMap, theDepth + 1, out aItem))
					{
						aArray.SetValue(aItem, i);
					}
				}
				theCopy = aArray;
				return true;
			}
			if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList aList = (IList)Activator.CreateInstance(aType);
				if (!typeof(Delegate).IsAssignableFrom(aType.GetGenericArguments()[0]))
				{
					foreach (object aSourceItem in (IList)theValue)
					{
						object aItem;
						aList.Add(CopyValue(aSourceItem, theMap, theDepth + 1, out aItem) ? aItem : null);
					}
				}
				theCopy = aList;
				return true;
			}
			if (!IsStandIn(aType) && (IsSystem(aType) || !aType.IsDefined(typeof(SerializableAttribute), false)))
			{
				return false;
			}
			object aObject;
			try
			{
				aObject = Activator.CreateInstance(aType, true);
			}
			catch (MissingMethodException)
			{
				aObject = RuntimeHelpers.GetUninitializedObject(aType);
			}
			if (theValue is ISerializationCallbackReceiver)
			{
				((ISerializationCallbackReceiver)theValue).OnBeforeSerialize();
			}
			for (Type aLevel = aType; aLevel != null && !IsSystem(aLevel); aLevel = aLevel.BaseType)
			{
				CopyFields(aLevel, theValue, aObject, theMap, theDepth + 1);
			}
			if (aObject is ISerializationCallbackReceiver)
			{
				((ISerializationCallbackReceiver)aObject).OnAfterDeserialize();
			}
			theCopy = aObject;
			return true;
		}

		/** Placeholder rule: null serialized fields typed GameObject, Transform or a Component get a blank child
		    named after the field carrying a component of that type; null arrays become empty ones and null
		    [Serializable] class fields new instances, as Unity's serializer gives;
		    GUISkin fields get a skin of the default styles. */
		private static void Fill(Component theComponent, int theDepth)
		{
			FillFields(theComponent, theComponent.GetType(), theComponent.gameObject, theDepth, 0);
		}

		/** The fields of a component, or of a [Serializable] class in it (Unity's serializer gives those non-null:
		    a new instance, a game class's fields filled the same way, the blank children going on the component's object). */
		private static void FillFields(object theComponent, Type theType, GameObject theObject, int theDepth, int theNesting)
		{
			for (Type aType = theType; IsUserType(aType); aType = aType.BaseType)
			{
				foreach (FieldInfo aField in aType.GetFields(cDeclared))
				{
					Type aFieldType = aField.FieldType;
					if (theNesting < cMaxFillDepth && IsSerialized(aField) && aField.GetValue(theComponent) == null && aFieldType.IsClass
						&& !typeof(Object).IsAssignableFrom(aFieldType) && !typeof(Delegate).IsAssignableFrom(aFieldType) && !IsSystem(aFieldType)
						&& aFieldType.IsDefined(typeof(SerializableAttribute), false) && !aFieldType.IsAbstract && !aFieldType.ContainsGenericParameters)
					{
						object aInstance;
						try
						{
							aInstance = Activator.CreateInstance(aFieldType, true);
						}
						catch (MissingMethodException)
						{
							aInstance = RuntimeHelpers.GetUninitializedObject(aFieldType);
						}
						if (!IsStandIn(aFieldType))
						{
							FillFields(aInstance, aFieldType, theObject, theDepth, theNesting + 1);
						}
						aField.SetValue(theComponent, aInstance);
						continue;
					}
					if (aFieldType == typeof(GUISkin) && IsSerialized(aField) && aField.GetValue(theComponent) == null)
					{
						aField.SetValue(theComponent, ScriptableObject.CreateInstance(aFieldType));
						continue;
					}
					if (typeof(Object).IsAssignableFrom(aFieldType) && IsSerialized(aField) && aField.GetValue(theComponent) == null)
					{
						Object aBlank = Resources.CreateBlank(aFieldType, aField.Name);
						if (aBlank != null)
						{
							aField.SetValue(theComponent, aBlank);
							continue;
						}
					}
					if (aFieldType.IsArray && aFieldType.GetArrayRank() == 1 && IsSerialized(aField) && aField.GetValue(theComponent) == null)
					{
						aField.SetValue(theComponent, Array.CreateInstance(aFieldType.GetElementType(), 0));
						continue;
					}
					if (!IsSerialized(aField) || aField.GetValue(theComponent) != null
						|| !(aFieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(aFieldType))
						|| aFieldType.IsAbstract || aFieldType.ContainsGenericParameters || !IsUserType(aFieldType) && aFieldType != typeof(GameObject))
					{
						continue;
					}
					GameObject aChild = new GameObject(aField.Name, theObject.mIsAsset, true);
					aChild.mFillDepth = theDepth + 1 < cMaxFillDepth ? theDepth + 1 : -1;
					aChild.transform.Link(theObject.transform);
					object aValue = aChild;
					if (typeof(Transform).IsAssignableFrom(aFieldType))
					{
						aValue = aChild.transform;
					}
					else if (aFieldType != typeof(GameObject))
					{
						aValue = AddComponent(aChild, aFieldType);
					}
					if (aValue != null)
					{
						aField.SetValue(theComponent, aValue);
					}
				}
			}
		}
	}
}
