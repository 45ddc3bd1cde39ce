// Stand-in for UnityEngine.Resources, ScriptableObject and TextAsset (Unity engine).
// Text files under dataPath/Resources load as TextAsset; prefabs (engine assets, not written) load as blank
// placeholder GameObjects (a library's own prefab with its root component); sprites, textures, audio clips and materials as blank instances named after the path.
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
		private static readonly string[] sBlankTypes = { "Sprite", "Texture", "AudioClip", "Material" };
		private static Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		private static List<Type> sLibraryRoots;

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

		/** A prefab's plain description (the real prefab is an engine asset): a line a component,
		    "Type" on the prefab's root or "Child/Path: Type" on a child made under it. */
		private static void AddListedComponents(GameObject thePrefab, string theFile)
		{
			if (!File.Exists(theFile))
			{
				return;
			}
			foreach (string aLine in File.ReadAllLines(theFile))
			{
				string aText = aLine.Trim();
				if (aText.Length == 0 || aText.StartsWith("#"))
				{
					continue;
				}
				GameObject aObject = thePrefab;
				int aColon = aText.IndexOf(':');
				if (aColon >= 0)
				{
					foreach (string aChildName in aText.Substring(0, aColon).Trim().Split('/'))
					{
						Transform aChild = aObject.transform.Find(aChildName);
						if (aChild == null)
						{
							GameObject aNew = new GameObject(aChildName, true, true);
							aNew.transform.SetParent(aObject.transform);
							aChild = aNew.transform;
						}
						aObject = aChild.gameObject;
					}
					aText = aText.Substring(aColon + 1).Trim();
				}
				Type aType = EngineHost.FindComponentType(aText);
				if (aType == null)
				{
					Debug.LogWarning("Prefab " + thePrefab.name + ": no component " + aText);
				}
				else if (aObject.GetComponent(aType) == null)
				{
					aObject.AddComponent(aType);
				}
			}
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
			return CreateBlank(theType, aName);
		}

		/** Missing art (sprites, textures, clips, materials) comes as a blank asset of that name; null for other types. */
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
