// Stand-in for Rewired.ReInput, InputAction, InputBehavior, the InputManager component and the action-id attributes (Rewired input system).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public class InputAction
	{
		internal InputAction(int theId, string theName, string theDescriptiveName, string theCategoryName)
		{
			id = theId;
			name = theName;
			descriptiveName = theDescriptiveName;
			categoryName = theCategoryName;
		}

		public int id { get; private set; }
		public string name { get; private set; }
		public string descriptiveName { get; private set; }
		internal string categoryName { get; private set; }
	}

	public class InputBehavior
	{
		internal InputBehavior(int theId, string theName)
		{
			id = theId;
			name = theName;
			buttonDoublePressSpeed = 0.3f;
			buttonShortPressTime = 0.25f;
		}

		public int id { get; private set; }
		public string name { get; set; }
		public float buttonDoublePressSpeed { get; set; }
		public float buttonShortPressTime { get; set; }

		public string ToXmlString()
		{
			return new XElement("InputBehavior",
				new XAttribute("name", name),
				new XAttribute("buttonDoublePressSpeed", buttonDoublePressSpeed.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("buttonShortPressTime", buttonShortPressTime.ToString(CultureInfo.InvariantCulture))).ToString(SaveOptions.DisableFormatting);
		}

		public bool ImportXmlString(string theXml)
		{
			try
			{
				XElement aRoot = XElement.Parse(theXml);
				name = (string)aRoot.Attribute("name");
				buttonDoublePressSpeed = float.Parse((string)aRoot.Attribute("buttonDoublePressSpeed"), CultureInfo.InvariantCulture);
				buttonShortPressTime = float.Parse((string)aRoot.Attribute("buttonShortPressTime"), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public ControllerStatusChangedEventArgs(string theName, int theControllerId, ControllerType theControllerType)
		{
			name = theName;
			controllerId = theControllerId;
			controllerType = theControllerType;
		}

		public string name { get; private set; }
		public int controllerId { get; private set; }
		public ControllerType controllerType { get; private set; }
	}

	// Marks an int field as holding an action id of the constants class given.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ActionIdPropertyAttribute : Attribute
	{
		public ActionIdPropertyAttribute(Type theType)
		{
			Type = theType;
		}

		public Type Type { get; private set; }
	}

	// The Rewired root component of the game's "Rewired" prefab; wakes the UserDataStore beside it.
	[EngineHost.LibraryPrefab("RewiredManager")]
	public class InputManager : MonoBehaviour
	{
		// The keys of the default keyboard maps, as Rewired's editor data gives them: "Action|Key" each (the prefab's description).
		public string[] keyboardKeys = new string[0];
		// The buttons of the default joystick maps: "Action|Button" each.
		public string[] joystickButtons = new string[0];

		private void Awake()
		{
			ReInput.keyboardKeys = keyboardKeys;
			ReInput.joystickButtons = joystickButtons;
			ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			Rewired.Data.UserDataStore aStore = GetComponent<Rewired.Data.UserDataStore>();
			ReInput.userDataStore = aStore;
			if (aStore != null)
				aStore.Initialize();
		}
	}

	public static class ReInput
	{
		private static MappingHelper sMapping;
		private static PlayerHelper sPlayers;
		private static Ticker sTicker;
		private static int sLastFrame = -1;
		private static readonly List<HeldAction> sHeld = new List<HeldAction>();

		private struct HeldAction
		{
			public int mActionId;
			public bool mNegative;
			public int mFrame;
			public float mUntil;
		}

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		public static bool isReady { get { return true; } }
		internal static string[] keyboardKeys = new string[0];
		internal static string[] joystickButtons = new string[0];
		// The UserDataStore beside the InputManager (null when it has none).
		public static Rewired.Data.UserDataStore userDataStore { get; internal set; }
		public static PlayerHelper players { get { Init(); return sPlayers; } }
		public static MappingHelper mapping
		{
			get
			{
				if (sMapping == null)
					sMapping = new MappingHelper();
				return sMapping;
			}
		}

		private static void Init()
		{
			if (sPlayers == null)
				sPlayers = new PlayerHelper();
			if (!sTicker)
			{
				GameObject aObject = new GameObject("ReInput");
				sTicker = aObject.AddComponent<Ticker>();
				UnityEngine.Object.DontDestroyOnLoad(aObject);
			}
		}

		// Steps the input every frame so that the host's `action` lines are taken in the frame they come.
		private sealed class Ticker : MonoBehaviour
		{
			private void Update()
			{
				Step();
			}
		}

		internal static int ActionId(string theActionName)
		{
			InputAction aAction = mapping.GetAction(theActionName);
			return aAction != null ? aAction.id : -1;
		}

		// Once a frame: takes the host's `action` lines and steps every player's button states.
		internal static void Step()
		{
			Init();
			int aFrame = Time.frameCount;
			if (aFrame == sLastFrame)
				return;
			// the host was reset (a new run): no action stays held from the last one
			if (aFrame < sLastFrame)
				sHeld.Clear();
			sLastFrame = aFrame;
			float aNow = Time.realtimeSinceStartup;
			string[] aArgs;
			while (EngineHost.TakeCommand("action", out aArgs))
			{
				if (aArgs == null || aArgs.Length == 0)
					continue;
				string aName = aArgs[0];
				bool aNegative = aName.Length > 1 && aName[0] == '-';
				if (aNegative)
					aName = aName.Substring(1);
				int aId;
				InputAction aAction = int.TryParse(aName, NumberStyles.Integer, CultureInfo.InvariantCulture, out aId) ? mapping.GetAction(aId) : mapping.GetAction(aName);
				if (aAction == null)
				{
					Debug.LogWarning("Rewired: unknown action " + aArgs[0]);
					continue;
				}
				float aSeconds = 0f;
				if (aArgs.Length > 1)
					float.TryParse(aArgs[1], NumberStyles.Float, CultureInfo.InvariantCulture, out aSeconds);
				sHeld.Add(new HeldAction { mActionId = aAction.id, mNegative = aNegative, mFrame = aFrame, mUntil = aNow + aSeconds });
			}
			// `pad connect [name]` / `pad disconnect`: a joystick plugged in (the connected event raised) or pulled out
			while (EngineHost.TakeCommand("pad", out aArgs))
			{
				bool aConnect = aArgs == null || aArgs.Length == 0 || aArgs[0] != "disconnect";
				string aPadName = aConnect && aArgs != null && aArgs.Length > 1 ? string.Join(" ", aArgs, 1, aArgs.Length - 1) : "Gamepad";
				foreach (Player aPlayer in sPlayers.AllPlayers)
					aPlayer.controllers.SetJoystick(aConnect ? new Joystick(0, aPadName, Guid.Empty) : null);
				if (aConnect && ControllerConnectedEvent != null)
					ControllerConnectedEvent(new ControllerStatusChangedEventArgs(aPadName, 0, ControllerType.Joystick));
			}
			sHeld.RemoveAll(aHeld => aHeld.mFrame != aFrame && aHeld.mUntil <= aNow);
			List<int> aPositive = new List<int>();
			List<int> aNegativeIds = new List<int>();
			foreach (HeldAction aHeld in sHeld)
				(aHeld.mNegative ? aNegativeIds : aPositive).Add(aHeld.mActionId);
			foreach (Player aPlayer in sPlayers.AllPlayers)
				aPlayer.Step(aNow, aPositive, aNegativeIds);
		}

		public sealed class PlayerHelper
		{
			private readonly List<Player> mPlayers = new List<Player>();

			internal PlayerHelper()
			{
				mPlayers.Add(new Player(0, "Player0"));
			}

			internal IList<Player> AllPlayers { get { return mPlayers.AsReadOnly(); } }

			public Player GetPlayer(int thePlayerId)
			{
				return mPlayers.Find(aPlayer => aPlayer.id == thePlayerId);
			}

			public Player GetPlayer(string thePlayerName)
			{
				return mPlayers.Find(aPlayer => aPlayer.name == thePlayerName);
			}
		}

		// Actions come from the game's constants class: every const int field carrying
		// Rewired.Dev.ActionIdFieldInfo (id = value, name = field name). Map categories follow the
		// action categories: "Category0" and "HotKeys" make up "Game", "Category1" joins "UI".
		public sealed class MappingHelper
		{
			private readonly List<InputAction> mActions = new List<InputAction>();
			private readonly List<string> mMapCategories = new List<string> { "Default", "Game", "UI" };
			private readonly List<InputBehavior> mBehaviors = new List<InputBehavior> { new InputBehavior(0, "Default") };

			internal MappingHelper()
			{
				foreach (Assembly aAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!UsesRewired(aAssembly))
						continue;
					Type[] aTypes;
					try
					{
						aTypes = aAssembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						aTypes = e.Types;
					}
					foreach (Type aType in aTypes)
					{
						if (aType == null)
							continue;
						foreach (FieldInfo aField in aType.GetFields(BindingFlags.Public | BindingFlags.Static))
						{
							Rewired.Dev.ActionIdFieldInfoAttribute aInfo = aField.GetCustomAttribute<Rewired.Dev.ActionIdFieldInfoAttribute>();
							if (aInfo == null || !aField.IsLiteral || aField.FieldType != typeof(int))
								continue;
							InputAction aAction = new InputAction((int)aField.GetRawConstantValue(), aField.Name, aInfo.friendlyName, aInfo.categoryName);
							mActions.Add(aAction);
							string aCategory = MapCategoryName(aAction.categoryName);
							if (!mMapCategories.Contains(aCategory))
								mMapCategories.Add(aCategory);
						}
					}
				}
			}

			internal IList<InputAction> Actions { get { return mActions; } }
			internal List<string> MapCategories { get { return mMapCategories; } }

			public InputAction GetAction(int theActionId)
			{
				return mActions.Find(aAction => aAction.id == theActionId);
			}

			public InputAction GetAction(string theActionName)
			{
				InputAction aResult = mActions.Find(aAction => aAction.name == theActionName);
				if (aResult == null && theActionName != null)
					aResult = mActions.Find(aAction => string.Equals(aAction.name, theActionName, StringComparison.OrdinalIgnoreCase));
				return aResult;
			}

			public IList<InputBehavior> GetInputBehaviors(int thePlayerId)
			{
				return mBehaviors;
			}

			internal int MapCategoryOf(InputAction theAction)
			{
				return mMapCategories.IndexOf(MapCategoryName(theAction.categoryName));
			}

			private static string MapCategoryName(string theActionCategory)
			{
				if (theActionCategory == "Category0" || theActionCategory == "HotKeys")
					return "Game";
				if (theActionCategory == "Category1")
					return "UI";
				return theActionCategory ?? "Default";
			}

			private static bool UsesRewired(Assembly theAssembly)
			{
				if (theAssembly == typeof(ReInput).Assembly)
					return true;
				string aName = typeof(ReInput).Assembly.GetName().Name;
				foreach (AssemblyName aReference in theAssembly.GetReferencedAssemblies())
				{
					if (aReference.Name == aName)
						return true;
				}
				return false;
			}
		}
	}
}

namespace Rewired.Dev
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ActionIdFieldInfoAttribute : Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
