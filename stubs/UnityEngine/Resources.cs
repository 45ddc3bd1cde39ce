// Stand-in for UnityEngine.Resources, ScriptableObject and TextAsset (Unity engine).
// Text files under dataPath/Resources load as TextAsset; prefabs (engine assets, not written) load as blank
// placeholder GameObjects (a library's own prefab with its root component) carrying what their plain description in <path>.prefab lists (see AddListedComponents); ScriptableObject assets as instances with the values of their description <path>.asset (see CreateAsset); sprites, textures, audio clips, materials and fonts as blank instances named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		/** A new instance that gets Awake and OnEnable, like Unity. */
		public static ScriptableObject CreateInstance(Type theType)
		{
			ScriptableObject aObject = (ScriptableObject)Activator.CreateInstance(theType, true);
			aObject.name = "";
			EngineHost.Send(aObject, "Awake");
			EngineHost.Send(aObject, "OnEnable");
			return aObject;
		}
	}

	public class TextAsset : Object
	{
		private byte[] mBytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string theText)
		{
			mBytes = Encoding.UTF8.GetBytes(theText);
		}

		internal TextAsset(string theName, byte[] theBytes)
		{
			name = theName;
			mBytes = theBytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(mBytes); }
		}

		public byte[] bytes
		{
			get { return mBytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		private static readonly string[] sTextExtensions = { ".txt", ".xml", ".json", ".bytes" };
		private static readonly string[] sBlankTypes = { "Sprite", "Texture", "AudioClip", "Material", "Font" };
		private static Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		private static List<Type> sLibraryRoots;
		private static Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		internal static void Clear()
		{
			sCache.Clear();
		}

		public static Object Load(string thePath)
		{
			return Load(thePath, typeof(Object));
		}

		public static T Load<T>(string thePath) where T : Object
		{
			return Load(thePath, typeof(T)) as T;
		}

		/** The same path and type give the same object until it is unloaded. */
		public static Object Load(string thePath, Type theType)
		{
			string aPath = thePath.Replace('\\', '/').Trim('/');
			string aKey = theType.FullName + ":" + aPath;
			Object aObject;
			if (sCache.TryGetValue(aKey, out aObject) && Object.IsAlive(aObject))
			{
				return aObject;
			}
			aObject = Create(aPath, theType);
			if (!ReferenceEquals(aObject, null))
			{
				sCache[aKey] = aObject;
			}
			return aObject;
		}

		public static T[] LoadAll<T>(string thePath) where T : Object
		{
			List<T> aResult = new List<T>();
			string aDir = Path.Combine(Application.dataPath, "Resources", thePath.Replace('\\', '/').Trim('/'));
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(aDir))
			{
				List<string> aFiles = new List<string>(Directory.GetFiles(aDir, "*", SearchOption.AllDirectories));
				aFiles.Sort(StringComparer.Ordinal);
				foreach (string aFile in aFiles)
				{
					if (Array.IndexOf(sTextExtensions, Path.GetExtension(aFile).ToLowerInvariant()) >= 0)
					{
						aResult.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(aFile), File.ReadAllBytes(aFile)));
					}
				}
			}
			return aResult.ToArray();
		}

		public static void UnloadAsset(Object theAsset)
		{
			foreach (KeyValuePair<string, Object> aPair in new List<KeyValuePair<string, Object>>(sCache))
			{
				if (ReferenceEquals(aPair.Value, theAsset))
				{
					sCache.Remove(aPair.Key);
				}
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation aOperation = new AsyncOperation();
			aOperation.SetProgress(1.0f, true);
			return aOperation;
		}

		/** A prefab's plain description (the real prefab is an engine asset), a line each, in order:
		    "Type" adds a component to the prefab's root, "Child/Path: Type" to a child ("Child/Path:" alone makes
		    the child; made children are filled like the root; the blank children the placeholder rule made for
		    null fields can be named too);
		    "[Child/Path:] Type.member = value" sets a field or property of that component, "GameObject.tag",
		    "GameObject.layer" or "GameObject.active" of the object itself; "member[i].member" reaches into arrays
		    and [Serializable] objects (made when missing). The value is read as the member's type: text, number,
		    bool, enum or static member name (Color's red ...); "x, y" for vectors; "a, b, c" for arrays and lists; for objects and
		    components a part of this prefab by its path from the line's object ("." that object, ".." its parent, "/Path" from the
		    root) or "@Path" a Resources asset (another prefab, a blank sprite); made [Serializable] objects get
		    their null [Serializable] fields new, as Unity's serializer gives; "member[i]" grows an array or a list;
		    for an event (Button.onClick ...) the value "Path Type.Method" or "Path Type.Method(argument)" wires a
		    persistent call to that component of the part at Path, as the inspector does. */
		private static void AddListedComponents(GameObject thePrefab, string theFile)
		{
			if (!File.Exists(theFile))
			{
				return;
			}
			foreach (string aLine in File.ReadAllLines(theFile))
			{
				ApplyLine(thePrefab, aLine);
			}
		}

		/** One line of a description on that object (a prefab's root, or an object placed in the scene). */
		internal static void ApplyLine(GameObject thePrefab, string theLine)
		{
			string aText = theLine.Trim();
			if (aText.Length == 0 || aText.StartsWith("#"))
			{
				return;
			}
			string aValue = null;
			int aEquals = aText.IndexOf('=');
			if (aEquals >= 0)
			{
				aValue = aText.Substring(aEquals + 1).Trim();
				aText = aText.Substring(0, aEquals).Trim();
			}
			GameObject aObject = thePrefab;
			int aColon = aText.IndexOf(':');
			if (aColon >= 0)
			{
				aObject = Part(thePrefab, aText.Substring(0, aColon).Trim(), true);
				aText = aText.Substring(aColon + 1).Trim();
			}
			string aMember = null;
			Type aType = null;
			for (int aDot = aText.IndexOf('.'); aValue != null && aDot >= 0 && aType == null; aDot = aText.IndexOf('.', aDot + 1))
			{
				aMember = aText.Substring(aDot + 1);
				aType = aText.StartsWith("GameObject.") ? typeof(GameObject) : FindType(aText.Substring(0, aDot));
			}
			if (aValue != null && aType != null)
			{
				aText = aText.Substring(0, aText.Length - aMember.Length - 1);
			}
			if (aText.Length == 0)
			{
				return;
			}
			if (aValue != null && aText == "GameObject")
			{
				if (aMember == "active")
				{
					aObject.SetActive(bool.Parse(aValue));
				}
				else
				{
					SetMember(aObject, aObject, aMember, aValue);
				}
				return;
			}
			aType = FindType(aText);
			if (aType == null)
			{
				Debug.LogWarning("Prefab " + thePrefab.name + ": no component " + aText);
				return;
			}
			Component aComponent = aObject.GetComponent(aType);
			if (aComponent == null)
			{
				aComponent = aObject.AddComponent(aType);
			}
			if (aValue != null)
			{
				SetMember(aObject, aComponent, aMember, aValue);
			}
		}

		/** The part at that path under theObject ("." itself, ".." its parent, "/Path" from the prefab's root); theMake: missing
		    children are made (blank, filled like the placeholder's root). */
		private static GameObject Part(GameObject theObject, string thePath, bool theMake)
		{
			GameObject aObject = theObject;
			if (thePath.StartsWith("/"))
			{
				while (aObject.transform.parent != null)
				{
					aObject = aObject.transform.parent.gameObject;
				}
				thePath = thePath.Substring(1);
			}
			if (thePath == "." || thePath.Length == 0)
			{
				return aObject;
			}
			foreach (string aChildName in thePath.Split('/'))
			{
				Transform aChild = aChildName == ".." ? aObject.transform.parent : aObject.transform.Find(aChildName);
				if (aChild == null && !theMake)
				{
					return null;
				}
				if (aChild == null)
				{
					GameObject aNew = new GameObject(aChildName, aObject.mIsAsset, true);
					aNew.mFillDepth = 0;
					aNew.transform.SetParent(aObject.transform);
					aChild = aNew.transform;
				}
				aObject = aChild.gameObject;
			}
			return aObject;
		}

		private static Type FindType(string theName)
		{
			Type aType;
			if (!sTypes.TryGetValue(theName, out aType))
			{
				aType = EngineHost.FindComponentType(theName);
				sTypes[theName] = aType;
			}
			return aType;
		}

		private static void SetMember(GameObject theObject, object theTarget, string theMember, string theValue)
		{
			string[] aSteps = theMember.Split('.');
			object aTarget = theTarget;
			for (int i = 0; i < aSteps.Length; i++)
			{
				string aName = aSteps[i];
				int aIndex = -1;
				int aBracket = aName.IndexOf('[');
				if (aBracket >= 0)
				{
					aIndex = int.Parse(aName.Substring(aBracket + 1, aName.Length - aBracket - 2), System.Globalization.CultureInfo.InvariantCulture);
					aName = aName.Substring(0, aBracket);
				}
				System.Reflection.FieldInfo aField = null;
				System.Reflection.PropertyInfo aProperty = null;
				for (Type aType = aTarget.GetType(); aType != null && aField == null && aProperty == null; aType = aType.BaseType)
				{
					aField = aType.GetField(aName, cMembers);
					aProperty = aField == null ? aType.GetProperty(aName, cMembers) : null;
				}
				if (aField == null && aProperty == null)
				{
					Debug.LogWarning("Prefab part " + theObject.name + ": no member " + theMember);
					return;
				}
				Type aMemberType = aField != null ? aField.FieldType : aProperty.PropertyType;
				object aCurrent = aField != null ? aField.GetValue(aTarget) : aProperty.GetValue(aTarget);
				bool aLast = i == aSteps.Length - 1;
				if (aIndex >= 0 && aCurrent is System.Collections.IList && !(aCurrent is Array) || aIndex >= 0 && aCurrent == null && !aMemberType.IsArray)
				{
					System.Collections.IList aList = (System.Collections.IList)aCurrent ?? (System.Collections.IList)Activator.CreateInstance(aMemberType);
					Type aItemType = aMemberType.GetGenericArguments()[0];
					while (aList.Count <= aIndex)
					{
						aList.Add(aItemType.IsValueType ? Activator.CreateInstance(aItemType) : null);
					}
					object aItem = aLast ? Parse(theObject, aItemType, theValue) : aList[aIndex] ?? Make(aItemType);
					aList[aIndex] = aItem;
					if (aField != null)
					{
						aField.SetValue(aTarget, aList);
					}
					else
					{
						aProperty.SetValue(aTarget, aList);
					}
					aTarget = aItem;
					continue;
				}
				if (aIndex >= 0)
				{
					Array aArray = (Array)aCurrent;
					if (aArray == null || aArray.Length <= aIndex)
					{
						Array aGrown = Array.CreateInstance(aMemberType.GetElementType(), aIndex + 1);
						if (aArray != null)
						{
							Array.Copy(aArray, aGrown, aArray.Length);
						}
						aArray = aGrown;
						aField.SetValue(aTarget, aArray);
					}
					object aElement = aLast ? Parse(theObject, aMemberType.GetElementType(), theValue) : aArray.GetValue(aIndex);
					if (aElement == null)
					{
						aElement = Make(aMemberType.GetElementType());
					}
					aArray.SetValue(aElement, aIndex);
					aTarget = aElement;
					continue;
				}
				if (aLast && aCurrent is Events.UnityEventBase)
				{
					AddCall(theObject, (Events.UnityEventBase)aCurrent, theValue);
					return;
				}
				if (aLast || aCurrent == null)
				{
					object aOld = aCurrent;
					aCurrent = aLast ? Parse(theObject, aMemberType, theValue) : Make(aMemberType);
					if (aField != null)
					{
						aField.SetValue(aTarget, aCurrent);
					}
					else
					{
						aProperty.SetValue(aTarget, aCurrent);
					}
					// The blank child the placeholder rule made for this field goes when the line gives the field another part
					GameObject aBlank = aOld is Component ? ((Component)aOld).gameObject : aOld as GameObject;
					GameObject aNew = aCurrent is Component ? ((Component)aCurrent).gameObject : aCurrent as GameObject;
					if (!ReferenceEquals(aBlank, null) && aBlank != aNew && aBlank.name == aName && aBlank.transform.parent == theObject.transform)
					{
						EngineHost.DestroyNow(aBlank);
					}
				}
				aTarget = aCurrent;
			}
		}

		/** A persistent call of an event: "Path Type.Method", "Path Type.Method(argument)" (Type a component's or GameObject; the argument read as the
		    method's parameter type; with none, a method taking one gets the event's own value). */
		private static void AddCall(GameObject theObject, Events.UnityEventBase theEvent, string theValue)
		{
			int aSpace = theValue.LastIndexOf(' ', theValue.IndexOf('(') >= 0 ? theValue.IndexOf('(') : theValue.Length - 1);
			string aCall = theValue.Substring(aSpace + 1);
			int aOpen = aCall.IndexOf('(');
			string aArgument = aOpen >= 0 ? aCall.Substring(aOpen + 1, aCall.LastIndexOf(')') - aOpen - 1).Trim() : null;
			if (aOpen >= 0)
			{
				aCall = aCall.Substring(0, aOpen);
			}
			int aDot = aCall.LastIndexOf('.');
			GameObject aObject = aSpace > 0 ? Part(theObject, theValue.Substring(0, aSpace).Trim(), false) : theObject;
			// "GameObject.Method": the part's object itself (SetActive, as the inspector offers it)
			Type aType = aCall.Substring(0, aDot) == "GameObject" ? typeof(GameObject) : FindType(aCall.Substring(0, aDot));
			Object aTarget = aObject == null || aType == null ? null : aType == typeof(GameObject) ? (Object)aObject : aObject.GetComponent(aType);
			System.Reflection.MethodInfo aMethod = aTarget != null ? Events.PersistentCall.Find(aTarget.GetType(), aCall.Substring(aDot + 1), aArgument != null ? 1 : 0) : null;
			if (aMethod == null && aTarget != null && aArgument == null)
			{
				aMethod = Events.PersistentCall.Find(aTarget.GetType(), aCall.Substring(aDot + 1), 1);
			}
			if (aMethod == null)
			{
				Debug.LogWarning("Prefab part " + theObject.name + ": no call " + theValue);
				return;
			}
			Events.PersistentCall aPersistent = new Events.PersistentCall();
			aPersistent.mTarget = aTarget;
			aPersistent.mMethodName = aMethod.Name;
			aPersistent.mHasArgument = aArgument != null;
			aPersistent.mArgument = aArgument != null ? Parse(theObject, aMethod.GetParameters()[0].ParameterType, aArgument) : null;
			theEvent.AddPersistentCall(aPersistent);
		}

		private const System.Reflection.BindingFlags cMembers = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
			| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

		private static object Make(Type theType)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(theType))
			{
				return ScriptableObject.CreateInstance(theType);
			}
			object aObject = Activator.CreateInstance(theType, true);
			for (Type aType = theType; aType != null && aType.Assembly != typeof(object).Assembly && aType.Assembly != typeof(Object).Assembly; aType = aType.BaseType)
			{
				foreach (System.Reflection.FieldInfo aField in aType.GetFields(cMembers))
				{
					Type aFieldType = aField.FieldType;
					if ((aField.IsPublic || aField.IsDefined(typeof(SerializeField), false)) && !aField.IsNotSerialized && aField.GetValue(aObject) == null
						&& aFieldType.IsClass && !aFieldType.IsArray && aFieldType.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(aFieldType)
						&& aFieldType.IsDefined(typeof(SerializableAttribute), false))
					{
						aField.SetValue(aObject, Make(aFieldType));
					}
				}
			}
			return aObject;
		}

		private static object Parse(GameObject theObject, Type theType, string theValue)
		{
			Type aElementType = theType.IsArray ? theType.GetElementType()
				: theType.IsGenericType && theType.GetGenericTypeDefinition() == typeof(List<>) ? theType.GetGenericArguments()[0] : null;
			if (aElementType != null)
			{
				string[] aItems = theValue.Length == 0 ? new string[0] : theValue.Split(',');
				Array aArray = Array.CreateInstance(aElementType, aItems.Length);
				for (int i = 0; i < aItems.Length; i++)
				{
					aArray.SetValue(Parse(theObject, aElementType, aItems[i].Trim()), i);
				}
				return theType.IsArray ? aArray : Activator.CreateInstance(theType, aArray);
			}
			if (theType == typeof(string))
			{
				return theValue;
			}
			if (theType.IsEnum)
			{
				return Enum.Parse(theType, theValue);
			}
			if (typeof(Object).IsAssignableFrom(theType))
			{
				Object aAsset = theValue.StartsWith("@") ? Load(theValue.Substring(1), theType == typeof(Transform) || typeof(Component).IsAssignableFrom(theType) ? typeof(GameObject) : theType) : Part(theObject, theValue, false);
				GameObject aObject = aAsset as GameObject;
				if (aObject != null && theType == typeof(Transform))
				{
					return aObject.transform;
				}
				return aObject != null && typeof(Component).IsAssignableFrom(theType) ? aObject.GetComponent(theType) : aAsset;
			}
			System.Reflection.PropertyInfo aNamed = theType.GetProperty(theValue, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
			if (aNamed != null && aNamed.PropertyType == theType)
			{
				return aNamed.GetValue(null);
			}
			if (theType.IsValueType && !theType.IsPrimitive)
			{
				object aVector = Activator.CreateInstance(theType);
				string[] aItems = theValue.Split(',');
				System.Reflection.FieldInfo[] aFields = theType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
				for (int i = 0; i < aItems.Length; i++)
				{
					aFields[i].SetValue(aVector, Convert.ChangeType(aItems[i].Trim(), aFields[i].FieldType, System.Globalization.CultureInfo.InvariantCulture));
				}
				return aVector;
			}
			return Convert.ChangeType(theValue, theType, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static Object Create(string thePath, Type theType)
		{
			string aName = Path.GetFileName(thePath);
			if (theType.IsAssignableFrom(typeof(TextAsset)))
			{
				string aBase = Path.Combine(Application.dataPath, "Resources", thePath);
				foreach (string aExtension in sTextExtensions)
				{
					if (File.Exists(aBase + aExtension))
					{
						return new TextAsset(aName, File.ReadAllBytes(aBase + aExtension));
					}
				}
			}
			if (theType == typeof(GameObject))
			{
				GameObject aPrefab = new GameObject(aName, true, true);
				aPrefab.mFillDepth = 0;
				if (sLibraryRoots == null)
				{
					sLibraryRoots = new List<Type>();
					foreach (Type aType in typeof(Object).Assembly.GetTypes())
					{
						if (aType.IsDefined(typeof(EngineHost.LibraryPrefabAttribute), false))
						{
							sLibraryRoots.Add(aType);
						}
					}
				}
				foreach (Type aRoot in sLibraryRoots)
				{
					foreach (EngineHost.LibraryPrefabAttribute aInfo in aRoot.GetCustomAttributes(typeof(EngineHost.LibraryPrefabAttribute), false))
					{
						if (aInfo.Name == aName)
						{
							aPrefab.AddComponent(aRoot);
						}
					}
				}
				AddListedComponents(aPrefab, Path.Combine(Application.dataPath, "Resources", thePath + ".prefab"));
				return aPrefab;
			}
			if (theType == typeof(Shader))
			{
				// A shader is known by its name ("_Quavetro/Burn"), the one Shader.Find gives
				return Shader.Find(thePath);
			}
			string aAsset = Path.Combine(Application.dataPath, "Resources", thePath + ".asset");
			if (theType == typeof(Object) && File.Exists(aAsset))
			{
				// An untyped load: the description's class line names the asset's engine class (a font ...) or the game's
				// ScriptableObject class
				foreach (string aLine in File.ReadAllLines(aAsset))
				{
					string aClass = aLine.Trim();
					if (aClass.Length > 0 && !aClass.StartsWith("#") && aClass.IndexOf('=') < 0)
					{
						theType = typeof(Object).Assembly.GetType("UnityEngine." + aClass) ?? EngineHost.FindType(aClass, typeof(ScriptableObject)) ?? theType;
						break;
					}
				}
			}
			if (typeof(ScriptableObject).IsAssignableFrom(theType) && !theType.IsAbstract && File.Exists(aAsset))
			{
				return CreateAsset(theType, aName, aAsset);
			}
			return CreateBlank(theType, aName);
		}

		/** A ScriptableObject asset (an engine asset) from its plain description <path>.asset: "member = value" lines
		    read as in a prefab's description ("@Path" another asset); members not listed keep the class's values.
		    For an untyped load a class line ("Font") names the asset's engine class; art comes blank. */
		private static Object CreateAsset(Type theType, string theName, string theFile)
		{
			ScriptableObject aAsset = ScriptableObject.CreateInstance(theType);
			aAsset.name = theName;
			foreach (string aLine in File.ReadAllLines(theFile))
			{
				int aEquals = aLine.IndexOf('=');
				if (aEquals > 0 && !aLine.TrimStart().StartsWith("#"))
				{
					SetMember(null, aAsset, aLine.Substring(0, aEquals).Trim(), aLine.Substring(aEquals + 1).Trim());
				}
			}
			return aAsset;
		}

		/** Missing art (sprites, textures, clips, materials, fonts) comes as a blank asset of that name; null for other types. */
		internal static Object CreateBlank(Type theType, string theName)
		{
			for (Type aType = theType; aType != null && aType != typeof(Object); aType = aType.BaseType)
			{
				if (Array.IndexOf(sBlankTypes, aType.Name) >= 0 && aType.Namespace == "UnityEngine" && !theType.IsAbstract)
				{
					try
					{
						Object aBlank = (Object)Activator.CreateInstance(theType, true);
						aBlank.name = theName;
						return aBlank;
					}
					catch (MissingMethodException)
					{
						return null;
					}
				}
			}
			return null;
		}
	}

	public static partial class EngineHost
	{
		/** Marks a library's component as the root of the prefab that library ships (the game keeps a copy
		    under that file name): the placeholder loaded for a prefab of that name carries the component. */
		[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
		public sealed class LibraryPrefabAttribute : Attribute
		{
			public LibraryPrefabAttribute(string theName)
			{
				Name = theName;
			}

			public string Name { get; private set; }
		}
	}
}
