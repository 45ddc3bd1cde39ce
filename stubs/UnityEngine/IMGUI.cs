// Stand-in for UnityEngine immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUIUtility, GUISkin, GUIStyle, GUIContent, Event ...): controls are laid out and answer console input lines, nothing is drawn.
//
// Input: a Button or Toggle whose label equals the words of a "gui <label>" line returns true (a Toggle flips;
// runs of spaces in a label count as one);
// the n-th TextField drawn in a frame (counting from 1) returns the value of a "guitext <n> <value>" line.
// Lines come from EngineHost.TakeCommand. A new frame (Time.frameCount) restarts text field counting, control
// ids and layout by itself; the host's loop may also call GUI.BeginFrame() before OnGUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FocusType
	{
		Keyboard = 1
	}

	public enum EventType
	{
		MouseUp = 1,
		ScrollWheel = 6,
		Repaint = 7
	}

	/** The event being handled: there is no mouse or keyboard, so it is a Repaint unless the host sets another. */
	public class Event
	{
		public static Event current { get; set; } = new Event();

		public EventType type { get; set; } = EventType.Repaint;

		public EventType GetTypeForControl(int theControlId)
		{
			return type;
		}
	}

	public class GUIContent
	{
		public GUIContent(string theText)
		{
			text = theText ?? string.Empty;
		}

		public GUIContent(Texture theImage)
		{
			text = string.Empty;
			image = theImage;
		}

		public string text { get; set; }
		public Texture image { get; set; }
	}

	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width,
			MaxWidth,
			MinHeight,
			MaxHeight,
			ExpandWidth
		}

		internal readonly Kind mKind;
		internal readonly float mValue;

		internal GUILayoutOption(Kind theKind, float theValue)
		{
			mKind = theKind;
			mValue = theValue;
		}
	}

	/** Sizes text as a monospaced font: a line is 1.25 font sizes high, a character 0.55 wide, plus padding all round. */
	public class GUIStyle
	{
		internal int mFontSize;
		internal bool mWordWrap;
		internal float mPadding;
		internal bool mStretchWidth = true;

		public GUIStyle()
		{
		}

		internal GUIStyle(float thePadding, bool theWordWrap, bool theStretchWidth)
		{
			mPadding = thePadding;
			mWordWrap = theWordWrap;
			mStretchWidth = theStretchWidth;
		}

		/** Height of theContent drawn theWidth wide (text wraps when the style word-wraps). */
		public float CalcHeight(GUIContent theContent, float theWidth)
		{
			if (theContent != null && theContent.image != null && string.IsNullOrEmpty(theContent.text))
			{
				return theContent.image.height + 2f * mPadding;
			}
			string[] aLines = Lines(theContent);
			int aCount = 0;
			int aPerLine = (int)Math.Floor((theWidth - 2f * mPadding) / CharWidth);
			foreach (string aLine in aLines)
			{
				if (mWordWrap && aPerLine > 0 && aLine.Length > aPerLine)
				{
					aCount += (aLine.Length + aPerLine - 1) / aPerLine;
				}
				else
				{
					aCount++;
				}
			}
			return aCount * LineHeight + 2f * mPadding;
		}

		/** Size of theContent on one line per text line. */
		internal Vector2 CalcSize(GUIContent theContent)
		{
			if (theContent != null && theContent.image != null && string.IsNullOrEmpty(theContent.text))
			{
				return new Vector2(theContent.image.width + 2f * mPadding, theContent.image.height + 2f * mPadding);
			}
			string[] aLines = Lines(theContent);
			int aLongest = 0;
			foreach (string aLine in aLines) aLongest = Math.Max(aLongest, aLine.Length);
			return new Vector2(aLongest * CharWidth + 2f * mPadding, aLines.Length * LineHeight + 2f * mPadding);
		}

		private float FontSize { get { return mFontSize > 0 ? mFontSize : 13f; } }
		private float LineHeight { get { return (float)Math.Round(FontSize * 1.25f); } }
		private float CharWidth { get { return FontSize * 0.55f; } }

		private static string[] Lines(GUIContent theContent)
		{
			string aText = theContent != null && theContent.text != null ? theContent.text : string.Empty;
			return aText.Split('\n');
		}
	}

	public class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
		public GUIStyle box { get; set; } = new GUIStyle(4f, false, true);
		public GUIStyle button { get; set; } = new GUIStyle(4f, false, true);
		public GUIStyle label { get; set; } = new GUIStyle(2f, true, true);
		public GUIStyle textField { get; set; } = new GUIStyle(3f, false, true);
		public GUIStyle toggle { get; set; } = new GUIStyle(2f, false, false);
		public GUIStyle window { get; set; } = new GUIStyle(8f, false, true);
	}

	public static class GUI
	{
		public delegate void WindowFunction(int theId);

		private static readonly List<string> sPressed = new List<string>();
		private static readonly Dictionary<int, string> sTexts = new Dictionary<int, string>();
		private static int sTextFieldCount;
		private static int sFrame = -1;
		private static GUISkin sSkin;

		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static GUISkin skin
		{
			get
			{
				if (ReferenceEquals(sSkin, null)) sSkin = new GUISkin();
				return sSkin;
			}
			set { sSkin = value; }
		}

		/** Starts a GUI frame: drops the input lines no control took, restarts text field counting, control ids and layout. */
		public static void BeginFrame()
		{
			sFrame = Time.frameCount;
			foreach (string aLabel in sPressed)
			{
				Debug.LogWarning("gui: no button or toggle '" + aLabel + "' was drawn");
			}
			foreach (KeyValuePair<int, string> aText in sTexts)
			{
				Debug.LogWarning("guitext: no text field " + aText.Key + " was drawn");
			}
			sPressed.Clear();
			sTexts.Clear();
			sTextFieldCount = 0;
			GUIUtility.Reset();
			GUILayout.Reset();
		}

		internal static void EnsureFrame()
		{
			if (sFrame != Time.frameCount) BeginFrame();
		}

		public static void Box(Rect thePosition, string theText)
		{
		}

		public static void Box(Rect thePosition, string theText, GUIStyle theStyle)
		{
		}

		public static bool Button(Rect thePosition, string theText)
		{
			return Pressed(theText);
		}

		public static bool Button(Rect thePosition, string theText, GUIStyle theStyle)
		{
			return Pressed(theText);
		}

		public static void Label(Rect thePosition, string theText)
		{
		}

		public static string TextField(Rect thePosition, string theText, GUIStyle theStyle)
		{
			return EnteredText(theText);
		}

		/** Runs theFunction at once with theClientRect as the GUI origin; returns the window's rect. */
		public static Rect Window(int theId, Rect theClientRect, WindowFunction theFunction, string theText, GUIStyle theStyle)
		{
			GUILayout.BeginClip(theClientRect.position, theClientRect.width);
			try
			{
				if (theFunction != null) theFunction(theId);
			}
			finally
			{
				GUILayout.EndClip();
			}
			return theClientRect;
		}

		public static Vector2 BeginScrollView(Rect thePosition, Vector2 theScrollPosition, Rect theViewRect)
		{
			GUILayout.BeginClip(thePosition.position - theScrollPosition, theViewRect.width);
			return theScrollPosition;
		}

		public static void EndScrollView()
		{
			GUILayout.EndClip();
		}

		internal static bool Pressed(string theLabel)
		{
			TakeInput();
			int anIndex = sPressed.IndexOf(Words(theLabel));
			if (anIndex < 0) return false;
			sPressed.RemoveAt(anIndex);
			return true;
		}

		internal static string EnteredText(string theText)
		{
			TakeInput();
			sTextFieldCount++;
			string aValue;
			if (sTexts.TryGetValue(sTextFieldCount, out aValue))
			{
				sTexts.Remove(sTextFieldCount);
				return aValue;
			}
			return theText ?? string.Empty;
		}

		/** The label as an input line gives it: its words with one space between them. */
		private static string Words(string theLabel)
		{
			return string.Join(" ", (theLabel ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		}

		/** Moves this frame's "gui" and "guitext" lines from the host into the pending lists. */
		private static void TakeInput()
		{
			EnsureFrame();
			string[] anArgs;
			while (EngineHost.TakeCommand("gui", out anArgs))
			{
				sPressed.Add(string.Join(" ", anArgs ?? new string[0]));
			}
			while (EngineHost.TakeCommand("guitext", out anArgs))
			{
				int aNumber;
				if (anArgs == null || anArgs.Length == 0 || !int.TryParse(anArgs[0], out aNumber))
				{
					Debug.LogWarning("guitext: expected 'guitext <n> <value>'");
					continue;
				}
				sTexts[aNumber] = string.Join(" ", anArgs, 1, anArgs.Length - 1);
			}
		}
	}

	/**
	 * Lays controls out top to bottom (left to right inside BeginHorizontal), 4 pixels apart, in GUI
	 * coordinates relative to the current area, window or scroll view.
	 */
	public static class GUILayout
	{
		private const float kSpacing = 4f;

		private sealed class Group
		{
			public bool mHorizontal;
			public bool mClip;
			public Vector2 mOrigin;
			public float mAvailableWidth;
			public Vector2 mCursor;
			public float mWidth;
			public float mHeight;
			public GUILayoutOption[] mOptions;
		}

		private static readonly List<Group> sGroups = new List<Group>();
		private static readonly List<Vector2> sClipStack = new List<Vector2>();
		private static Vector2 sClipOrigin;
		private static Rect sLastRect;

		internal static Vector2 ClipOrigin { get { return sClipOrigin; } }
		internal static Rect LastRect { get { return sLastRect; } }

		internal static void Reset()
		{
			sGroups.Clear();
			sClipStack.Clear();
			sClipOrigin = Vector2.zero;
			sLastRect = new Rect(0f, 0f, 0f, 0f);
		}

		public static GUILayoutOption Width(float theWidth) { return new GUILayoutOption(GUILayoutOption.Kind.Width, theWidth); }
		public static GUILayoutOption MaxWidth(float theWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, theWidth); }
		public static GUILayoutOption MinHeight(float theHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, theHeight); }
		public static GUILayoutOption MaxHeight(float theHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, theHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }

		public static void Label(string theText, params GUILayoutOption[] theOptions)
		{
			Label(theText, GUI.skin.label, theOptions);
		}

		public static void Label(string theText, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theText), theStyle, theOptions);
		}

		public static void Box(Texture theImage, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theImage), theStyle, theOptions);
		}

		public static bool Button(string theText, params GUILayoutOption[] theOptions)
		{
			return Button(theText, GUI.skin.button, theOptions);
		}

		public static bool Button(string theText, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theText), theStyle, theOptions);
			return GUI.Pressed(theText);
		}

		/** An image button answers "gui <texture name>". */
		public static bool Button(Texture theImage, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theImage), theStyle, theOptions);
			return GUI.Pressed(theImage != null ? theImage.name : string.Empty);
		}

		public static bool Toggle(bool theValue, string theText, params GUILayoutOption[] theOptions)
		{
			return Toggle(theValue, theText, GUI.skin.toggle, theOptions);
		}

		public static bool Toggle(bool theValue, string theText, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theText), theStyle, theOptions);
			return GUI.Pressed(theText) ? !theValue : theValue;
		}

		public static string TextField(string theText, GUIStyle theStyle, params GUILayoutOption[] theOptions)
		{
			Place(new GUIContent(theText), theStyle, theOptions);
			return GUI.EnteredText(theText);
		}

		public static void Space(float thePixels)
		{
			Group aGroup = Current;
			if (aGroup.mHorizontal)
			{
				aGroup.mCursor.x += thePixels;
				aGroup.mWidth = Math.Max(aGroup.mWidth, aGroup.mCursor.x - aGroup.mOrigin.x);
			}
			else
			{
				aGroup.mCursor.y += thePixels;
				aGroup.mHeight = Math.Max(aGroup.mHeight, aGroup.mCursor.y - aGroup.mOrigin.y);
			}
		}

		public static void BeginHorizontal()
		{
			BeginGroup(true);
		}

		public static void EndHorizontal()
		{
			EndGroup();
		}

		public static void BeginVertical()
		{
			BeginGroup(false);
		}

		public static void EndVertical()
		{
			EndGroup();
		}

		public static void BeginArea(Rect theScreenRect)
		{
			BeginClip(theScreenRect.position, theScreenRect.width);
		}

		public static void EndArea()
		{
			EndClip();
		}

		/** The view takes the width left in its group; its height is its content's, bounded by MinHeight/MaxHeight. */
		public static Vector2 BeginScrollView(Vector2 theScrollPosition, params GUILayoutOption[] theOptions)
		{
			Group aParent = Current;
			float aWidth = Math.Max(0f, aParent.mAvailableWidth - (aParent.mCursor.x - aParent.mOrigin.x));
			BeginClip(aParent.mCursor - theScrollPosition, aWidth);
			Current.mOptions = theOptions;
			return theScrollPosition;
		}

		public static void EndScrollView()
		{
			Group aView = Current;
			float aHeight = aView.mHeight;
			foreach (GUILayoutOption anOption in aView.mOptions ?? new GUILayoutOption[0])
			{
				if (anOption.mKind == GUILayoutOption.Kind.MinHeight) aHeight = Math.Max(aHeight, anOption.mValue);
				if (anOption.mKind == GUILayoutOption.Kind.MaxHeight) aHeight = Math.Min(aHeight, anOption.mValue);
			}
			float aWidth = aView.mAvailableWidth;
			EndClip();
			Add(aWidth, aHeight);
		}

		/** Moves the GUI origin by theOffset and starts a vertical layout theWidth wide there. */
		internal static void BeginClip(Vector2 theOffset, float theWidth)
		{
			sClipStack.Add(sClipOrigin);
			sClipOrigin += theOffset;
			Group aGroup = new Group();
			aGroup.mClip = true;
			aGroup.mAvailableWidth = theWidth;
			sGroups.Add(aGroup);
		}

		internal static void EndClip()
		{
			while (sGroups.Count > 0)
			{
				Group aGroup = sGroups[sGroups.Count - 1];
				sGroups.RemoveAt(sGroups.Count - 1);
				if (aGroup.mClip) break;
			}
			if (sClipStack.Count > 0)
			{
				sClipOrigin = sClipStack[sClipStack.Count - 1];
				sClipStack.RemoveAt(sClipStack.Count - 1);
			}
			else
			{
				sClipOrigin = Vector2.zero;
			}
		}

		private static Group Current
		{
			get
			{
				GUI.EnsureFrame();
				if (sGroups.Count == 0)
				{
					Group aRoot = new Group();
					aRoot.mAvailableWidth = Screen.width;
					sGroups.Add(aRoot);
				}
				return sGroups[sGroups.Count - 1];
			}
		}

		private static void BeginGroup(bool theHorizontal)
		{
			Group aParent = Current;
			Group aGroup = new Group();
			aGroup.mHorizontal = theHorizontal;
			aGroup.mOrigin = aParent.mCursor;
			aGroup.mCursor = aParent.mCursor;
			aGroup.mAvailableWidth = Math.Max(0f, aParent.mAvailableWidth - (aParent.mCursor.x - aParent.mOrigin.x));
			sGroups.Add(aGroup);
		}

		private static void EndGroup()
		{
			Group aGroup = Current;
			if (aGroup.mClip || sGroups.Count < 2)
			{
				Debug.LogError("GUILayout: End of a group that was not begun");
				return;
			}
			sGroups.RemoveAt(sGroups.Count - 1);
			Add(aGroup.mWidth, aGroup.mHeight);
		}

		private static void Place(GUIContent theContent, GUIStyle theStyle, GUILayoutOption[] theOptions)
		{
			GUIStyle aStyle = theStyle ?? GUI.skin.label;
			Group aGroup = Current;
			Vector2 aSize = aStyle.CalcSize(theContent);
			float aWidth = aSize.x;
			bool anExpand = aStyle.mStretchWidth && !aGroup.mHorizontal;
			float aMaxWidth = float.PositiveInfinity;
			bool aFixed = false;
			foreach (GUILayoutOption anOption in theOptions ?? new GUILayoutOption[0])
			{
				switch (anOption.mKind)
				{
					case GUILayoutOption.Kind.Width: aWidth = anOption.mValue; aFixed = true; break;
					case GUILayoutOption.Kind.MaxWidth: aMaxWidth = anOption.mValue; break;
					case GUILayoutOption.Kind.ExpandWidth: anExpand = anOption.mValue != 0f; break;
				}
			}
			if (!aFixed)
			{
				if (anExpand) aWidth = Math.Max(aWidth, aGroup.mAvailableWidth - (aGroup.mCursor.x - aGroup.mOrigin.x));
				aWidth = Math.Min(aWidth, aMaxWidth);
			}
			float aHeight = aStyle.CalcHeight(theContent, aWidth);
			foreach (GUILayoutOption anOption in theOptions ?? new GUILayoutOption[0])
			{
				if (anOption.mKind == GUILayoutOption.Kind.MinHeight) aHeight = Math.Max(aHeight, anOption.mValue);
				if (anOption.mKind == GUILayoutOption.Kind.MaxHeight) aHeight = Math.Min(aHeight, anOption.mValue);
			}
			Add(aWidth, aHeight);
		}

		private static void Add(float theWidth, float theHeight)
		{
			Group aGroup = Current;
			Rect aRect = new Rect(aGroup.mCursor.x, aGroup.mCursor.y, theWidth, theHeight);
			if (aGroup.mHorizontal)
			{
				aGroup.mCursor.x += theWidth + kSpacing;
			}
			else
			{
				aGroup.mCursor.y += theHeight + kSpacing;
			}
			aGroup.mWidth = Math.Max(aGroup.mWidth, aRect.xMax - aGroup.mOrigin.x);
			aGroup.mHeight = Math.Max(aGroup.mHeight, aRect.yMax - aGroup.mOrigin.y);
			sLastRect = aRect;
		}
	}

	public static class GUILayoutUtility
	{
		/** The rect of the last control or group laid out, in GUI coordinates. */
		public static Rect GetLastRect()
		{
			return GUILayout.LastRect;
		}
	}

	public static class GUIUtility
	{
		private static int sLastControlId;

		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }

		/** Ids count from 1 in each frame. */
		public static int GetControlID(FocusType theFocus)
		{
			GUI.EnsureFrame();
			return ++sLastControlId;
		}

		public static Vector2 GUIToScreenPoint(Vector2 theGuiPoint)
		{
			return theGuiPoint + GUILayout.ClipOrigin;
		}

		internal static void Reset()
		{
			sLastControlId = 0;
		}
	}
}
