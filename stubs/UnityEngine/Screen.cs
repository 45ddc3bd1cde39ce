// Stand-in for UnityEngine.Screen, Resolution, QualitySettings, SystemInfo, Cursor and LayerMask (Unity engine platform settings).
using System;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }

		public override string ToString()
		{
			return width + " x " + height;
		}
	}

	/** A headless display: the desktop mode is 1920x1080, the window starts at that size. */
	public static class Screen
	{
		private static readonly int[,] sModes = { { 1024, 768 }, { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;

		public static Resolution currentResolution
		{
			get { return MakeResolution(1920, 1080); }
		}

		/** The supported modes, smallest first. */
		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] aResult = new Resolution[sModes.GetLength(0)];
				for (int i = 0; i < aResult.Length; i++) aResult[i] = MakeResolution(sModes[i, 0], sModes[i, 1]);
				return aResult;
			}
		}

		public static void SetResolution(int theWidth, int theHeight, bool theFullscreen)
		{
			if (theWidth <= 0 || theHeight <= 0) return;
			width = theWidth;
			height = theHeight;
		}

		private static Resolution MakeResolution(int theWidth, int theHeight)
		{
			Resolution aResult = new Resolution();
			aResult.width = theWidth;
			aResult.height = theHeight;
			return aResult;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}

	public enum CursorMode
	{
		Auto,
		ForceSoftware
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;

		/** Sets the cursor image in Unity; there is no cursor to draw here. */
		public static void SetCursor(Texture2D theTexture, Vector2 theHotspot, CursorMode theMode)
		{
		}
	}

	/**
	 * Layer numbers: Unity's built-in layers keep their numbers; any other name gets the next free user
	 * layer (8..31) the first time it is asked for, and keeps it for the run.
	 */
	public struct LayerMask
	{
		private static readonly string[] sNames = new string[32];

		static LayerMask()
		{
			sNames[0] = "Default";
			sNames[1] = "TransparentFX";
			sNames[2] = "Ignore Raycast";
			sNames[4] = "Water";
			sNames[5] = "UI";
		}

		private int mMask;

		public static implicit operator int(LayerMask theMask) { return theMask.mMask; }

		public static implicit operator LayerMask(int theMask)
		{
			LayerMask aResult = new LayerMask();
			aResult.mMask = theMask;
			return aResult;
		}

		/** The layer of theName, or -1 for an empty name or when all 32 layers are taken. */
		public static int NameToLayer(string theName)
		{
			if (string.IsNullOrEmpty(theName)) return -1;
			lock (sNames)
			{
				for (int i = 0; i < sNames.Length; i++)
				{
					if (sNames[i] == theName) return i;
				}
				for (int i = 8; i < sNames.Length; i++)
				{
					if (sNames[i] == null)
					{
						sNames[i] = theName;
						return i;
					}
				}
			}
			return -1;
		}

		public static int GetMask(params string[] theNames)
		{
			int aMask = 0;
			if (theNames == null) return 0;
			foreach (string aName in theNames)
			{
				int aLayer = NameToLayer(aName);
				if (aLayer >= 0) aMask |= 1 << aLayer;
			}
			return aMask;
		}
	}
}
