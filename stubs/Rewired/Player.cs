// Stand-in for Rewired.Player and its controller, map and polling helpers (Rewired input system).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public struct ControllerPollingInfo
	{
		internal ControllerPollingInfo(ControllerType theControllerType, int theControllerId, KeyCode theKey, int theElementIndex)
		{
			success = true;
			controllerType = theControllerType;
			controllerId = theControllerId;
			keyboardKey = theKey;
			elementType = ControllerElementType.Button;
			// a pad's element is its button's number (JoystickButton0 + id), a key's its KeyCode
			elementIdentifierId = theControllerType == ControllerType.Joystick ? theKey - KeyCode.JoystickButton0 : (int)theKey;
			elementIdentifierName = theKey.ToString();
			elementIndex = theElementIndex;
			axisPole = Pole.Positive;
		}

		public bool success { get; private set; }
		public ControllerType controllerType { get; private set; }
		public int controllerId { get; private set; }
		public KeyCode keyboardKey { get; private set; }
		public ControllerElementType elementType { get; private set; }
		public int elementIdentifierId { get; private set; }
		public string elementIdentifierName { get; private set; }
		public int elementIndex { get; private set; }
		public Pole axisPole { get; private set; }
	}

	// Button state of one action in one direction, stepped once a frame.
	internal sealed class ButtonState
	{
		public bool mDown;
		public bool mPrevDown;
		public bool mDoubleDown;
		public float mPressStart;
		public float mLastPressStart = float.NegativeInfinity;

		public void Step(bool thePressed, float theNow, float theDoublePressSpeed)
		{
			mPrevDown = mDown;
			mDown = thePressed;
			mDoubleDown = false;
			if (mDown && !mPrevDown)
			{
				mDoubleDown = theNow - mLastPressStart <= theDoublePressSpeed;
				mLastPressStart = mPressStart = theNow;
			}
		}

		public float TimePressed(float theNow)
		{
			return mDown ? theNow - mPressStart : 0f;
		}
	}

	// Button states come from the host's `action <id|name> [seconds]` lines (a leading '-' on the
	// name presses the negative direction), from keys bound in the enabled keyboard maps and, while a joystick is
	// connected, from the JoystickButton keys of the buttons bound in its enabled maps.
	public class Player
	{
		private readonly Dictionary<int, ButtonState> mPositive = new Dictionary<int, ButtonState>();
		private readonly Dictionary<int, ButtonState> mNegative = new Dictionary<int, ButtonState>();
		private readonly ControllerHelper mControllers;
		private float mNow;

		internal Player(int theId, string theName)
		{
			id = theId;
			name = theName;
			mControllers = new ControllerHelper();
		}

		public int id { get; private set; }
		public string name { get; private set; }
		public bool isPlaying { get { return true; } }
		public ControllerHelper controllers { get { return mControllers; } }

		public bool GetButton(int theActionId) { return Positive(theActionId).mDown; }
		public bool GetButton(string theActionName) { return GetButton(ReInput.ActionId(theActionName)); }
		public bool GetButtonDown(int theActionId) { ButtonState aState = Positive(theActionId); return aState.mDown && !aState.mPrevDown; }
		public bool GetButtonDown(string theActionName) { return GetButtonDown(ReInput.ActionId(theActionName)); }
		public bool GetButtonUp(int theActionId) { ButtonState aState = Positive(theActionId); return !aState.mDown && aState.mPrevDown; }
		public bool GetButtonUp(string theActionName) { return GetButtonUp(ReInput.ActionId(theActionName)); }
		public float GetButtonTimePressed(int theActionId) { return Positive(theActionId).TimePressed(mNow); }
		public bool GetButtonTimedPress(int theActionId, float theTime) { ButtonState aState = Positive(theActionId); return aState.mDown && aState.TimePressed(mNow) >= theTime; }
		public bool GetButtonShortPress(int theActionId) { return GetButtonTimedPress(theActionId, Behavior.buttonShortPressTime); }
		public bool GetButtonDoublePressDown(int theActionId) { return Positive(theActionId).mDoubleDown; }

		public bool GetNegativeButton(int theActionId) { return Negative(theActionId).mDown; }
		public bool GetNegativeButtonDown(int theActionId) { ButtonState aState = Negative(theActionId); return aState.mDown && !aState.mPrevDown; }
		public bool GetNegativeButtonUp(int theActionId) { ButtonState aState = Negative(theActionId); return !aState.mDown && aState.mPrevDown; }
		public float GetNegativeButtonTimePressed(int theActionId) { return Negative(theActionId).TimePressed(mNow); }
		public bool GetNegativeButtonTimedPress(int theActionId, float theTime) { ButtonState aState = Negative(theActionId); return aState.mDown && aState.TimePressed(mNow) >= theTime; }

		public float GetAxisRaw(int theActionId)
		{
			return (Positive(theActionId).mDown ? 1f : 0f) - (Negative(theActionId).mDown ? 1f : 0f);
		}

		public float GetAxisRaw(string theActionName)
		{
			return GetAxisRaw(ReInput.ActionId(theActionName));
		}

		public bool GetAnyButton()
		{
			ReInput.Step();
			foreach (ButtonState aState in mPositive.Values)
			{
				if (aState.mDown)
					return true;
			}
			return false;
		}

		public bool GetAnyButtonDown()
		{
			ReInput.Step();
			foreach (ButtonState aState in mPositive.Values)
			{
				if (aState.mDown && !aState.mPrevDown)
					return true;
			}
			return false;
		}

		public bool GetAnyButtonUp()
		{
			ReInput.Step();
			foreach (ButtonState aState in mPositive.Values)
			{
				if (!aState.mDown && aState.mPrevDown)
					return true;
			}
			return false;
		}

		public PlayerSaveData GetSaveData(bool theUserAssignableMapsOnly)
		{
			return new PlayerSaveData(ReInput.mapping.GetInputBehaviors(id), mControllers.maps.Maps);
		}

		private InputBehavior Behavior { get { return ReInput.mapping.GetInputBehaviors(id)[0]; } }

		private ButtonState Positive(int theActionId)
		{
			ReInput.Step();
			return State(mPositive, theActionId);
		}

		private ButtonState Negative(int theActionId)
		{
			ReInput.Step();
			return State(mNegative, theActionId);
		}

		private static ButtonState State(Dictionary<int, ButtonState> theStates, int theActionId)
		{
			ButtonState aState;
			if (!theStates.TryGetValue(theActionId, out aState))
			{
				aState = new ButtonState();
				theStates[theActionId] = aState;
			}
			return aState;
		}

		// Called by ReInput once a frame with the actions the host pressed.
		internal void Step(float theNow, ICollection<int> thePositive, ICollection<int> theNegative)
		{
			mNow = theNow;
			HashSet<int> aPositive = new HashSet<int>(thePositive);
			HashSet<int> aNegative = new HashSet<int>(theNegative);
			foreach (ControllerMap aMap in mControllers.maps.Maps)
			{
				if (!aMap.enabled || aMap.controllerType != ControllerType.Keyboard && (aMap.controllerType != ControllerType.Joystick || mControllers.joystickCount == 0))
					continue;
				foreach (ActionElementMap aElement in aMap.AllMaps)
				{
					KeyCode aKey = aMap.controllerType == ControllerType.Joystick ? KeyCode.JoystickButton0 + aElement.elementIdentifierId : aElement.keyCode;
					if (aKey == KeyCode.None || !UnityEngine.Input.GetKey(aKey))
						continue;
					(aElement.axisContribution == Pole.Negative ? aNegative : aPositive).Add(aElement.actionId);
				}
			}
			float aDoublePressSpeed = Behavior.buttonDoublePressSpeed;
			foreach (InputAction aAction in ReInput.mapping.Actions)
			{
				State(mPositive, aAction.id).Step(aPositive.Contains(aAction.id), theNow, aDoublePressSpeed);
				State(mNegative, aAction.id).Step(aNegative.Contains(aAction.id), theNow, aDoublePressSpeed);
			}
		}

		public sealed class ControllerHelper
		{
			private readonly Keyboard mKeyboard = new Keyboard();
			private readonly Mouse mMouse = new Mouse();
			private readonly List<Joystick> mJoysticks = new List<Joystick>();
			private readonly MapHelper mMaps;
			private readonly PollingHelper mPolling = new PollingHelper();

			internal ControllerHelper()
			{
				mMaps = new MapHelper(this);
			}

			public Keyboard Keyboard { get { return mKeyboard; } }
			public Mouse Mouse { get { return mMouse; } }
			public IList<Joystick> Joysticks { get { return mJoysticks.AsReadOnly(); } }
			public int joystickCount { get { return mJoysticks.Count; } }
			public bool hasKeyboard { get { return true; } }
			public bool hasMouse { get { return true; } }
			public MapHelper maps { get { return mMaps; } }
			public PollingHelper polling { get { return mPolling; } }

			// The host's `pad` line: the joystick connected (its default maps loaded) or, with null, disconnected.
			internal void SetJoystick(Joystick theJoystick)
			{
				mJoysticks.Clear();
				if (theJoystick != null)
					mJoysticks.Add(theJoystick);
				mMaps.LoadDefaultMaps(ControllerType.Joystick);
			}

			public bool ContainsController(ControllerType theControllerType, int theControllerId)
			{
				if (theControllerType == ControllerType.Joystick)
					return mJoysticks.Exists(aJoystick => aJoystick.id == theControllerId);
				return theControllerId == 0 && (theControllerType == ControllerType.Keyboard || theControllerType == ControllerType.Mouse);
			}

			public sealed class PollingHelper
			{
				public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType theControllerType, int theControllerId)
				{
					KeyCode[] aKeys = Controller.GetKeys(theControllerType);
					for (int i = 0; i < aKeys.Length; i++)
					{
						if (UnityEngine.Input.GetKeyDown(aKeys[i]))
							return new ControllerPollingInfo(theControllerType, theControllerId, aKeys[i], i);
					}
					return new ControllerPollingInfo();
				}
			}

			// The player's maps: one keyboard and one mouse map per map category (see ReInput.MappingHelper).
			public sealed class MapHelper
			{
				private readonly List<ControllerMap> mMaps = new List<ControllerMap>();
				private readonly ControllerHelper mControllers;

				internal MapHelper(ControllerHelper theControllers)
				{
					mControllers = theControllers;
					LoadDefaultMaps(ControllerType.Keyboard);
					LoadDefaultMaps(ControllerType.Mouse);
				}

				internal List<ControllerMap> Maps { get { return mMaps; } }

				// Keyboard maps hold one element map for each action of their category, bound to its key of the
				// InputManager's keyboardKeys (KeyCode.None for an action they leave out).
				public void LoadDefaultMaps(ControllerType theControllerType)
				{
					Dictionary<int, bool> aEnabled = new Dictionary<int, bool>();
					foreach (ControllerMap aOld in mMaps.FindAll(aMap => aMap.controllerType == theControllerType))
						aEnabled[aOld.categoryId] = aOld.enabled;
					mMaps.RemoveAll(aMap => aMap.controllerType == theControllerType);
					if (theControllerType == ControllerType.Joystick && mControllers.joystickCount == 0)
						return;
					IList<string> aCategories = ReInput.mapping.MapCategories;
					for (int c = 0; c < aCategories.Count; c++)
					{
						ControllerMap aMap = ControllerMap.Create(theControllerType, 0, c);
						bool aWasEnabled;
						if (aEnabled.TryGetValue(c, out aWasEnabled))
							aMap.enabled = aWasEnabled;
						if (theControllerType == ControllerType.Keyboard)
						{
							foreach (InputAction aAction in ReInput.mapping.Actions)
							{
								if (ReInput.mapping.MapCategoryOf(aAction) == c)
									aMap.Add(new ActionElementMap(aAction.id, ControllerElementType.Button, 0, AxisRange.Positive, Pole.Positive, false, DefaultKey(aAction), ModifierKeyFlags.None));
							}
						}
						else if (theControllerType == ControllerType.Joystick)
						{
							foreach (InputAction aAction in ReInput.mapping.Actions)
							{
								string aButton = Default(ReInput.joystickButtons, aAction);
								if (ReInput.mapping.MapCategoryOf(aAction) == c && aButton != null)
									aMap.Add(new ActionElementMap(aAction.id, ControllerElementType.Button, int.Parse(aButton), AxisRange.Positive, Pole.Positive, false, KeyCode.None, ModifierKeyFlags.None));
							}
						}
						mMaps.Add(aMap);
					}
				}

				private static KeyCode DefaultKey(InputAction theAction)
				{
					string aKey = Default(ReInput.keyboardKeys, theAction);
					return aKey != null ? (KeyCode)Enum.Parse(typeof(KeyCode), aKey) : KeyCode.None;
				}

				// The element of that action in "Action|Element" lines, null if they leave it out.
				private static string Default(string[] theLines, InputAction theAction)
				{
					foreach (string aLine in theLines)
					{
						string[] aTokens = aLine.Split('|');
						if (aTokens[0] == theAction.name)
							return aTokens[1];
					}
					return null;
				}

				public ControllerMap GetFirstMapInCategory(ControllerType theControllerType, int theControllerId, string theCategoryName)
				{
					int aCategoryId = ReInput.mapping.MapCategories.IndexOf(theCategoryName);
					return mMaps.Find(aMap => aMap.controllerType == theControllerType && aMap.controllerId == theControllerId && aMap.categoryId == aCategoryId);
				}

				public void SetMapsEnabled(bool theState, string theCategoryName)
				{
					int aCategoryId = ReInput.mapping.MapCategories.IndexOf(theCategoryName);
					foreach (ControllerMap aMap in mMaps)
					{
						if (aMap.categoryId == aCategoryId)
							aMap.enabled = theState;
					}
				}

				// Each XML string (from ControllerMap.ToXmlString) replaces the map of its category.
				public int AddMapsFromXml(ControllerType theControllerType, int theControllerId, List<string> theXmlMaps)
				{
					int aCount = 0;
					foreach (string aXml in theXmlMaps)
					{
						ControllerMap aMap = ControllerMap.FromXml(aXml, theControllerId);
						if (aMap.controllerType != theControllerType)
							continue;
						mMaps.RemoveAll(aOld => aOld.controllerType == aMap.controllerType && aOld.controllerId == theControllerId && aOld.categoryId == aMap.categoryId);
						mMaps.Add(aMap);
						aCount++;
					}
					return aCount;
				}

				public ActionElementMap GetFirstElementMapWithAction(int theActionId, bool theSkipDisabledMaps)
				{
					foreach (ControllerMap aMap in mMaps)
					{
						if (theSkipDisabledMaps && !aMap.enabled)
							continue;
						ActionElementMap aElement = aMap.GetFirstElementMapWithAction(theActionId);
						if (aElement != null)
							return aElement;
					}
					return null;
				}

				public ActionElementMap GetFirstElementMapWithAction(ControllerType theControllerType, int theActionId, bool theSkipDisabledMaps)
				{
					foreach (ActionElementMap aElement in ElementMapsWithAction(theControllerType, theActionId, theSkipDisabledMaps))
						return aElement;
					return null;
				}

				public ActionElementMap GetFirstElementMapWithAction(ControllerType theControllerType, string theActionName, bool theSkipDisabledMaps)
				{
					return GetFirstElementMapWithAction(theControllerType, ReInput.ActionId(theActionName), theSkipDisabledMaps);
				}

				public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType theControllerType, int theActionId, bool theSkipDisabledMaps)
				{
					List<ActionElementMap> aResult = new List<ActionElementMap>();
					foreach (ControllerMap aMap in mMaps)
					{
						if (aMap.controllerType != theControllerType || theSkipDisabledMaps && !aMap.enabled)
							continue;
						foreach (ActionElementMap aElement in aMap.AllMaps)
						{
							if (aElement.actionId == theActionId)
								aResult.Add(aElement);
						}
					}
					return aResult;
				}
			}
		}
	}
}
