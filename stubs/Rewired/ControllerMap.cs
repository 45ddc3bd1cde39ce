// Stand-in for Rewired controllers, controller maps, action element maps and their save data (Rewired input system).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public abstract class Controller
	{
		private static KeyCode[] sKeyboardKeys;
		private static KeyCode[] sMouseKeys;
		private static KeyCode[] sJoystickKeys;

		protected Controller(int theId, string theName, ControllerType theType)
		{
			id = theId;
			name = theName;
			type = theType;
		}

		public int id { get; private set; }
		public string name { get; private set; }
		public ControllerType type { get; private set; }

		public abstract bool GetAnyButton();

		// UnityEngine.KeyCode split into keyboard keys, mouse buttons and joystick buttons.
		internal static KeyCode[] GetKeys(ControllerType theType)
		{
			if (sKeyboardKeys == null)
			{
				List<KeyCode> aKeyboard = new List<KeyCode>();
				List<KeyCode> aMouse = new List<KeyCode>();
				List<KeyCode> aJoystick = new List<KeyCode>();
				foreach (KeyCode aKey in Enum.GetValues(typeof(KeyCode)))
				{
					string aName = aKey.ToString();
					if (aName == "None")
						continue;
					if (aName.StartsWith("Joystick", StringComparison.Ordinal))
						aJoystick.Add(aKey);
					else if (aName.StartsWith("Mouse", StringComparison.Ordinal))
						aMouse.Add(aKey);
					else
						aKeyboard.Add(aKey);
				}
				sMouseKeys = aMouse.ToArray();
				sJoystickKeys = aJoystick.ToArray();
				sKeyboardKeys = aKeyboard.ToArray();
			}
			if (theType == ControllerType.Keyboard)
				return sKeyboardKeys;
			if (theType == ControllerType.Mouse)
				return sMouseKeys;
			return sJoystickKeys;
		}

		internal static bool AnyKey(ControllerType theType)
		{
			foreach (KeyCode aKey in GetKeys(theType))
			{
				if (UnityEngine.Input.GetKey(aKey))
					return true;
			}
			return false;
		}
	}

	public sealed class Keyboard : Controller
	{
		internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard)
		{
		}

		public override bool GetAnyButton()
		{
			return AnyKey(ControllerType.Keyboard);
		}
	}

	public sealed class Mouse : Controller
	{
		internal Mouse() : base(0, "Mouse", ControllerType.Mouse)
		{
		}

		public override bool GetAnyButton()
		{
			return AnyKey(ControllerType.Mouse);
		}
	}

	// A joystick attached by the host's `pad connect` line; its buttons are the JoystickButton keys of `key` lines.
	public sealed class Joystick : Controller
	{
		internal Joystick(int theId, string theName, Guid theHardwareTypeGuid) : base(theId, theName, ControllerType.Joystick)
		{
			hardwareTypeGuid = theHardwareTypeGuid;
			unityId = theId;
		}

		public Guid hardwareTypeGuid { get; private set; }
		public int unityId { get; private set; }

		public override bool GetAnyButton()
		{
			return AnyKey(ControllerType.Joystick);
		}

		public double GetLastTimeAnyAxisActive()
		{
			return 0.0;
		}
	}

	public class ActionElementMap
	{
		private static int sNextId = 1;

		internal ActionElementMap(int theActionId, ControllerElementType theElementType, int theElementIdentifierId, AxisRange theAxisRange, Pole theAxisContribution, bool theInvert, KeyCode theKeyCode, ModifierKeyFlags theModifierKeyFlags)
		{
			id = sNextId++;
			Set(theActionId, theElementType, theElementIdentifierId, theAxisRange, theAxisContribution, theInvert, theKeyCode, theModifierKeyFlags);
		}

		public int id { get; internal set; }
		public int actionId { get; private set; }
		public ControllerElementType elementType { get; private set; }
		public int elementIdentifierId { get; private set; }
		public AxisRange axisRange { get; private set; }
		public Pole axisContribution { get; private set; }
		public bool invert { get; private set; }
		public KeyCode keyCode { get; private set; }
		public ModifierKeyFlags modifierKeyFlags { get; private set; }
		public ControllerMap controllerMap { get; internal set; }

		public string elementIdentifierName
		{
			get
			{
				if (controllerMap != null && controllerMap.controllerType == ControllerType.Keyboard)
					return keyCode == KeyCode.None ? string.Empty : keyCode.ToString();
				return (elementType == ControllerElementType.Axis ? "Axis " : "Button ") + elementIdentifierId;
			}
		}

		internal void Set(int theActionId, ControllerElementType theElementType, int theElementIdentifierId, AxisRange theAxisRange, Pole theAxisContribution, bool theInvert, KeyCode theKeyCode, ModifierKeyFlags theModifierKeyFlags)
		{
			actionId = theActionId;
			elementType = theElementType;
			elementIdentifierId = theElementIdentifierId;
			axisRange = theAxisRange;
			axisContribution = theAxisContribution;
			invert = theInvert;
			keyCode = theKeyCode;
			modifierKeyFlags = theModifierKeyFlags;
		}
	}

	// A set of element maps of one controller in one map category; kept in memory, written to and read from XML.
	public class ControllerMap
	{
		private static int sNextId = 1;
		private readonly List<ActionElementMap> mElementMaps = new List<ActionElementMap>();

		internal ControllerMap(ControllerType theControllerType, int theControllerId, int theCategoryId)
		{
			id = sNextId++;
			controllerType = theControllerType;
			controllerId = theControllerId;
			categoryId = theCategoryId;
			enabled = true;
		}

		public int id { get; private set; }
		public int categoryId { get; private set; }
		public int controllerId { get; private set; }
		public ControllerType controllerType { get; private set; }
		public bool enabled { get; set; }
		public IEnumerable<ActionElementMap> AllMaps { get { return mElementMaps; } }

		internal static ControllerMap Create(ControllerType theControllerType, int theControllerId, int theCategoryId)
		{
			if (theControllerType == ControllerType.Keyboard)
				return new KeyboardMap(theControllerId, theCategoryId);
			if (theControllerType == ControllerType.Mouse)
				return new MouseMap(theControllerId, theCategoryId);
			return new JoystickMap(theControllerId, theCategoryId);
		}

		internal void Add(ActionElementMap theElementMap)
		{
			theElementMap.controllerMap = this;
			mElementMaps.Add(theElementMap);
		}

		public ActionElementMap GetFirstElementMapWithAction(string theActionName)
		{
			InputAction aAction = ReInput.mapping.GetAction(theActionName);
			return aAction != null ? GetFirstElementMapWithAction(aAction.id) : null;
		}

		public ActionElementMap GetFirstElementMapWithAction(int theActionId)
		{
			return mElementMaps.Find(aMap => aMap.actionId == theActionId);
		}

		public bool ReplaceElementMap(int theElementMapId, int theActionId, Pole theAxisContribution, KeyCode theKeyboardKey, ModifierKeyFlags theModifierKeyFlags)
		{
			ActionElementMap aMap = mElementMaps.Find(aItem => aItem.id == theElementMapId);
			if (aMap == null)
				return false;
			aMap.Set(theActionId, ControllerElementType.Button, (int)theKeyboardKey, AxisRange.Positive, theAxisContribution, false, theKeyboardKey, theModifierKeyFlags);
			return true;
		}

		public bool ReplaceElementMap(int theElementMapId, int theActionId, Pole theAxisContribution, int theElementIdentifierId, ControllerElementType theElementType, AxisRange theAxisRange, bool theInvert)
		{
			ActionElementMap aMap = mElementMaps.Find(aItem => aItem.id == theElementMapId);
			if (aMap == null)
				return false;
			aMap.Set(theActionId, theElementType, theElementIdentifierId, theAxisRange, theAxisContribution, theInvert, aMap.keyCode, aMap.modifierKeyFlags);
			return true;
		}

		public string ToXmlString()
		{
			XElement aRoot = new XElement("ControllerMap",
				new XAttribute("controllerType", controllerType),
				new XAttribute("categoryId", categoryId),
				new XAttribute("enabled", enabled));
			foreach (ActionElementMap aMap in mElementMaps)
			{
				aRoot.Add(new XElement("ActionElementMap",
					new XAttribute("actionId", aMap.actionId),
					new XAttribute("elementType", aMap.elementType),
					new XAttribute("elementIdentifierId", aMap.elementIdentifierId),
					new XAttribute("axisRange", aMap.axisRange),
					new XAttribute("axisContribution", aMap.axisContribution),
					new XAttribute("invert", aMap.invert),
					new XAttribute("keyCode", aMap.keyCode),
					new XAttribute("modifierKeyFlags", aMap.modifierKeyFlags)));
			}
			return aRoot.ToString(SaveOptions.DisableFormatting);
		}

		internal static ControllerMap FromXml(string theXml, int theControllerId)
		{
			XElement aRoot = XElement.Parse(theXml);
			ControllerType aType = Parse<ControllerType>(aRoot, "controllerType");
			ControllerMap aResult = Create(aType, theControllerId, int.Parse((string)aRoot.Attribute("categoryId"), CultureInfo.InvariantCulture));
			aResult.enabled = bool.Parse((string)aRoot.Attribute("enabled"));
			foreach (XElement aItem in aRoot.Elements("ActionElementMap"))
			{
				aResult.Add(new ActionElementMap(
					int.Parse((string)aItem.Attribute("actionId"), CultureInfo.InvariantCulture),
					Parse<ControllerElementType>(aItem, "elementType"),
					int.Parse((string)aItem.Attribute("elementIdentifierId"), CultureInfo.InvariantCulture),
					Parse<AxisRange>(aItem, "axisRange"),
					Parse<Pole>(aItem, "axisContribution"),
					bool.Parse((string)aItem.Attribute("invert")),
					Parse<KeyCode>(aItem, "keyCode"),
					Parse<ModifierKeyFlags>(aItem, "modifierKeyFlags")));
			}
			return aResult;
		}

		private static T Parse<T>(XElement theElement, string theAttribute) where T : struct
		{
			return (T)Enum.Parse(typeof(T), (string)theElement.Attribute(theAttribute));
		}
	}

	public sealed class KeyboardMap : ControllerMap
	{
		internal KeyboardMap(int theControllerId, int theCategoryId) : base(ControllerType.Keyboard, theControllerId, theCategoryId)
		{
		}
	}

	public sealed class MouseMap : ControllerMap
	{
		internal MouseMap(int theControllerId, int theCategoryId) : base(ControllerType.Mouse, theControllerId, theCategoryId)
		{
		}
	}

	public sealed class JoystickMap : ControllerMap
	{
		internal JoystickMap(int theControllerId, int theCategoryId) : base(ControllerType.Joystick, theControllerId, theCategoryId)
		{
		}
	}

	public class JoystickMapSaveData
	{
		internal JoystickMapSaveData(JoystickMap theMap)
		{
			joystickMap = theMap;
		}

		public JoystickMap joystickMap { get; private set; }
	}

	public class KeyboardMapSaveData
	{
		internal KeyboardMapSaveData(KeyboardMap theMap)
		{
			keyboardMap = theMap;
		}

		public KeyboardMap keyboardMap { get; private set; }
	}

	// The game reads the mouse map through a member named keyboardMap.
	public class MouseMapSaveData
	{
		internal MouseMapSaveData(MouseMap theMap)
		{
			keyboardMap = theMap;
		}

		public MouseMap keyboardMap { get; private set; }
	}

	public class PlayerSaveData
	{
		private readonly List<InputBehavior> mInputBehaviors;
		private readonly List<JoystickMapSaveData> mJoystickMaps = new List<JoystickMapSaveData>();
		private readonly List<KeyboardMapSaveData> mKeyboardMaps = new List<KeyboardMapSaveData>();
		private readonly List<MouseMapSaveData> mMouseMaps = new List<MouseMapSaveData>();

		internal PlayerSaveData(IList<InputBehavior> theInputBehaviors, IEnumerable<ControllerMap> theMaps)
		{
			mInputBehaviors = new List<InputBehavior>(theInputBehaviors);
			foreach (ControllerMap aMap in theMaps)
			{
				if (aMap is JoystickMap)
					mJoystickMaps.Add(new JoystickMapSaveData((JoystickMap)aMap));
				else if (aMap is KeyboardMap)
					mKeyboardMaps.Add(new KeyboardMapSaveData((KeyboardMap)aMap));
				else if (aMap is MouseMap)
					mMouseMaps.Add(new MouseMapSaveData((MouseMap)aMap));
			}
		}

		public int inputBehaviorCount { get { return mInputBehaviors.Count; } }
		public IEnumerable<InputBehavior> inputBehaviors { get { return mInputBehaviors; } }
		public int joystickMapCount { get { return mJoystickMaps.Count; } }
		public IEnumerable<JoystickMapSaveData> joystickMapSaveData { get { return mJoystickMaps; } }
		public int keyboardMapCount { get { return mKeyboardMaps.Count; } }
		public IEnumerable<KeyboardMapSaveData> keyboardMapSaveData { get { return mKeyboardMaps; } }
		public int mouseMapCount { get { return mMouseMaps.Count; } }
		public IEnumerable<MouseMapSaveData> mouseMapSaveData { get { return mMouseMaps; } }
	}
}
