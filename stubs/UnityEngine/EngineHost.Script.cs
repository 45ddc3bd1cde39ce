// The Unity stand-in's own host (no Unity counterpart): input lines fed by player/ and tests.
// Verbs: key, hold, release, axis, mouse, click, select, text, choose, place, set, wait, quit; any other verb becomes a command
// for this frame that other stand-ins take with TakeCommand (untaken ones expire after the frame).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		private sealed class Command
		{
			public string mVerb;
			public string[] mArgs;
		}

		private static List<string> sPending = new List<string>();
		private static List<Command> sCommands = new List<Command>();
		private static int sWaitFrames;
		private static GameObject sPlaced;
		private static bool sPlacedActive;

		/** Queues one input line; it is applied at the start of the next frame (after any pending wait). */
		public static void Feed(string theLine)
		{
			if (theLine != null && theLine.Trim().Length > 0 && !theLine.TrimStart().StartsWith("#"))
			{
				sPending.Add(theLine.Trim());
			}
		}

		/** Feeds every line and runs frames until all are applied and the last wait has passed (or the game quits). */
		public static void Script(TextReader theReader)
		{
			string aLine;
			while ((aLine = theReader.ReadLine()) != null)
			{
				Feed(aLine);
			}
			while ((sPending.Count > 0 || sWaitFrames > 0) && !IsQuitting)
			{
				Frame();
			}
		}

		/** Takes the first command of this frame with that verb; theArgs are the words after it. */
		public static bool TakeCommand(string theVerb, out string[] theArgs)
		{
			foreach (Command aCommand in sCommands)
			{
				if (string.Equals(aCommand.mVerb, theVerb, StringComparison.OrdinalIgnoreCase))
				{
					sCommands.Remove(aCommand);
					theArgs = aCommand.mArgs;
					return true;
				}
			}
			theArgs = null;
			return false;
		}

		private static void ApplyLines()
		{
			if (sWaitFrames > 0 && --sWaitFrames > 0)
			{
				return;
			}
			while (sPending.Count > 0)
			{
				string aLine = sPending[0];
				sPending.RemoveAt(0);
				string[] aWords = aLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				string aRest = aLine.Substring(aWords[0].Length).Trim();
				string[] aArgs = new string[aWords.Length - 1];
				Array.Copy(aWords, 1, aArgs, 0, aArgs.Length);
				try
				{
					if (aWords[0].ToLowerInvariant() != "set")
					{
						FinishPlace();
					}
					if (!ApplyLine(aWords[0].ToLowerInvariant(), aArgs, aRest))
					{
						return;
					}
				}
				catch (Exception aException) when (aException is FormatException || aException is IndexOutOfRangeException)
				{
					Debug.LogWarning("Input line '" + aLine + "': " + aException.Message);
				}
			}
			FinishPlace();
		}

		/** The placed object wakes once the set lines after its place line have given it what the scene holds. */
		private static void FinishPlace()
		{
			GameObject aPlaced = sPlaced;
			sPlaced = null;
			if (Object.IsAlive(aPlaced) && sPlacedActive)
			{
				aPlaced.SetActive(true);
			}
		}

		/** False after a wait: the lines after it wait that many frames. */
		private static bool ApplyLine(string theVerb, string[] theArgs, string theRest)
		{
			switch (theVerb)
			{
				case "wait":
					sWaitFrames = int.Parse(theArgs[0], CultureInfo.InvariantCulture);
					return sWaitFrames <= 0;
				case "key":
					Input.Press(theArgs[0], true);
					break;
				case "hold":
					Input.Press(theArgs[0], false);
					break;
				case "release":
					Input.Release(theArgs[0]);
					break;
				case "axis":
					Input.sAxes[Input.Key(theArgs[0])] = float.Parse(theArgs[1], CultureInfo.InvariantCulture);
					break;
				case "mouse":
					Input.sMousePosition = new Vector3(float.Parse(theArgs[0], CultureInfo.InvariantCulture), float.Parse(theArgs[1], CultureInfo.InvariantCulture), 0.0f);
					break;
				case "click":
					Click(theRest);
					break;
				case "select":
					Select(theRest);
					break;
				case "text":
					TypeText(theArgs[0], theRest.Substring(theArgs[0].Length).Trim());
					break;
				case "choose":
					Choose(theArgs[0], theRest.Substring(theArgs[0].Length).Trim());
					break;
				case "set":
					if (!Object.IsAlive(sPlaced))
					{
						Debug.LogWarning("set: no object placed before it");
					}
					else if (theRest.Replace(" ", "").StartsWith("GameObject.active="))
					{
						sPlacedActive = bool.Parse(theRest.Substring(theRest.IndexOf('=') + 1).Trim());
					}
					else
					{
						Resources.ApplyLine(sPlaced, theRest);
					}
					break;
				case "place":
					Place(theArgs[0], float.Parse(theArgs[1], CultureInfo.InvariantCulture), float.Parse(theArgs[2], CultureInfo.InvariantCulture),
						theArgs.Length > 3 ? string.Join(" ", theArgs, 3, theArgs.Length - 3) : null);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Command aCommand = new Command();
					aCommand.mVerb = theVerb;
					aCommand.mArgs = theArgs;
					sCommands.Add(aCommand);
					break;
			}
			return true;
		}

		/** Makes the active object of that name the EventSystem's selected object (what a pad's navigation would select). */
		private static void Select(string theName)
		{
			GameObject aObject = FindActive(theName);
			if (!ReferenceEquals(aObject, null) && EventSystems.EventSystem.current != null)
			{
				EventSystems.EventSystem.current.SetSelectedGameObject(aObject);
				return;
			}
			Debug.LogWarning("select: no active object '" + theName + "' or no EventSystem");
		}

		/** Types the text into the input field (TMP_InputField or InputField) of the active object of that name. */
		private static void TypeText(string theName, string theText)
		{
			GameObject aObject = FindActive(theName);
			foreach (Component aComponent in ReferenceEquals(aObject, null) ? new Component[0] : aObject.mComponents.ToArray())
			{
				if (aComponent.GetType().Name.EndsWith("InputField"))
				{
					Call(aComponent.GetType().GetProperty("text").GetSetMethod(), aComponent, new object[] { theText });
					return;
				}
			}
			Debug.LogWarning("text: no active input field '" + theName + "'");
		}

		/** Chooses the option of that text in the dropdown of the active object of that name, as a player's pick (onValueChanged fired). */
		private static void Choose(string theName, string theOption)
		{
			GameObject aObject = FindActive(theName);
			UI.Dropdown aDropdown = ReferenceEquals(aObject, null) ? null : aObject.GetComponent<UI.Dropdown>();
			int aIndex = aDropdown == null ? -1 : aDropdown.options.FindIndex(theData => theData.text == theOption);
			if (aIndex < 0)
			{
				Debug.LogWarning("choose: no active dropdown '" + theName + "' with option '" + theOption + "'");
				return;
			}
			aDropdown.value = aIndex;
		}

		/** The active object of that name (or path); "Name#n": the n-th of them from 0 in the order they were made (copies of one list item). */
		private static GameObject FindActive(string theName)
		{
			int aHash = theName.LastIndexOf('#');
			int aIndex = 0;
			if (aHash > 0 && int.TryParse(theName.Substring(aHash + 1), out aIndex))
			{
				theName = theName.Substring(0, aHash);
			}
			foreach (GameObject aObject in ActiveObjects())
			{
				if (aObject.HasPath(theName) && aIndex-- == 0)
				{
					return aObject;
				}
			}
			return null;
		}

		/** Calls OnPointerClick(null) on the handlers of the active object of that name (or path), or of its
		    nearest parent that has some, like Unity's pointer click. */
		private static void Click(string theName)
		{
			GameObject aTarget = FindActive(theName);
			if (ReferenceEquals(aTarget, null))
			{
				Debug.LogWarning("click: no active object '" + theName + "'");
				return;
			}
			Type aHandler = typeof(Object).Assembly.GetType("UnityEngine.EventSystems.IPointerClickHandler");
			for (Transform aUp = aTarget.transform; !ReferenceEquals(aUp, null); aUp = aUp.mParent)
			{
				bool aClicked = false;
				foreach (Component aComponent in aUp.mGameObject.mComponents.ToArray())
				{
					MethodInfo aMethod = null;
					if (aHandler == null)
					{
						aMethod = FindByName(aComponent.GetType(), "OnPointerClick", 1);
					}
					else if (aHandler.IsInstanceOfType(aComponent))
					{
						aMethod = aHandler.GetMethod("OnPointerClick");
					}
					if (aMethod != null && !aComponent.mDestroyed)
					{
						Call(aMethod, aComponent, new object[] { null });
						aClicked = true;
					}
				}
				if (aClicked)
				{
					return;
				}
			}
			Debug.LogWarning("click: '" + theName + "' has no click handler");
		}

		/** A new object in the scene at (x, y) holding the game's component, its null fields placeholder-filled. */
		private static void Place(string theTypeName, float theX, float theY, string theObjectName)
		{
			Type aType = FindComponentType(theTypeName);
			if (aType == null)
			{
				Debug.LogWarning("place: no component type '" + theTypeName + "'");
				return;
			}
			GameObject aObject = new GameObject(theObjectName ?? aType.Name, false, true);
			aObject.mFillDepth = 0;
			aObject.mActiveSelf = false;
			aObject.transform.position = new Vector3(theX, theY, 0.0f);
			AddComponent(aObject, aType);
			sPlaced = aObject;
			sPlacedActive = true;
		}

		/** By full name first, else by simple name (the game's types before the stand-ins'). */
		internal static Type FindComponentType(string theName)
		{
			return FindType(theName, typeof(Component));
		}

		/** A concrete type of theBase, found as FindComponentType finds a component's. */
		internal static Type FindType(string theName, Type theBase)
		{
			Type aBySimpleName = null;
			foreach (Assembly aAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] aTypes;
				try
				{
					aTypes = aAssembly.GetTypes();
				}
				catch (ReflectionTypeLoadException aException)
				{
					aTypes = aException.Types;
				}
				foreach (Type aType in aTypes)
				{
					if (aType == null || aType.IsAbstract || !theBase.IsAssignableFrom(aType))
					{
						continue;
					}
					if (aType.FullName == theName)
					{
						return aType;
					}
					if (aType.Name == theName && (aBySimpleName == null || IsStandIn(aBySimpleName)))
					{
						aBySimpleName = aType;
					}
				}
			}
			return aBySimpleName;
		}
	}
}
