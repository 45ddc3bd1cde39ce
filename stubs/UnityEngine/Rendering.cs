// Stand-in for UnityEngine rendering components and assets (Camera, Renderer, Material, Shader, Sprite, Texture, ParticleSystem, TextMesh, Canvas ...): they hold their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/**
	 * An orthographic camera looking down +z: the screen (pixelRect, the whole Screen) maps to a world box
	 * 2 * orthographicSize high, centred on the camera's position.
	 */
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);

		/** The first enabled camera on an active object, or null. */
		public static Camera main
		{
			get
			{
				foreach (Camera aCamera in FindObjectsOfType<Camera>())
				{
					if (aCamera.isActiveAndEnabled) return aCamera;
				}
				return null;
			}
		}

		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 thePosition)
		{
			Rect aRect = pixelRect;
			Vector3 aCenter = CameraPosition;
			float aUnits = UnitsPerPixel(aRect);
			return new Vector3(
				aCenter.x + (thePosition.x - aRect.center.x) * aUnits,
				aCenter.y + (thePosition.y - aRect.center.y) * aUnits,
				aCenter.z + thePosition.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 thePosition)
		{
			Rect aRect = pixelRect;
			Vector3 aCenter = CameraPosition;
			float aUnits = UnitsPerPixel(aRect);
			return new Vector3(
				aRect.center.x + (thePosition.x - aCenter.x) / aUnits,
				aRect.center.y + (thePosition.y - aCenter.y) / aUnits,
				thePosition.z - aCenter.z);
		}

		/** (0,0) is the bottom-left of the camera's view, (1,1) the top-right; z is the distance from the camera. */
		public Vector3 WorldToViewportPoint(Vector3 thePosition)
		{
			Rect aRect = pixelRect;
			Vector3 aScreen = WorldToScreenPoint(thePosition);
			return new Vector3((aScreen.x - aRect.x) / aRect.width, (aScreen.y - aRect.y) / aRect.height, aScreen.z);
		}

		/** The world box the camera sees (unbounded in depth). */
		internal Bounds ViewBounds()
		{
			Rect aRect = pixelRect;
			float aUnits = UnitsPerPixel(aRect);
			return new Bounds(CameraPosition, new Vector3(aRect.width * aUnits, aRect.height * aUnits, 2e9f));
		}

		private Vector3 CameraPosition
		{
			get { return ReferenceEquals(transform, null) ? Vector3.zero : transform.position; }
		}

		private float UnitsPerPixel(Rect theRect)
		{
			return theRect.height > 0f ? 2f * orthographicSize / theRect.height : 0f;
		}
	}

	/**
	 * Holds a list of materials. material/materials give the renderer its own copies (made once, on first
	 * use, from the shared ones; a "Standard" material when it has none); sharedMaterials are used as they are.
	 */
	public class Renderer : Component
	{
		private Material[] mMaterials = new Material[0];
		private bool[] mOwned = new bool[0];

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material material
		{
			get
			{
				if (mMaterials.Length == 0) SetMaterials(new Material[1], false);
				return Own(0);
			}
			set
			{
				if (mMaterials.Length == 0) SetMaterials(new Material[1], false);
				mMaterials[0] = value;
				mOwned[0] = true;
			}
		}

		public Material[] materials
		{
			get
			{
				if (mMaterials.Length == 0) SetMaterials(new Material[1], false);
				for (int i = 0; i < mMaterials.Length; i++) Own(i);
				return (Material[])mMaterials.Clone();
			}
			set { SetMaterials(value, true); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mMaterials.Clone(); }
			set { SetMaterials(value, false); }
		}

		private void SetMaterials(Material[] theMaterials, bool theOwned)
		{
			mMaterials = theMaterials != null ? (Material[])theMaterials.Clone() : new Material[0];
			mOwned = new bool[mMaterials.Length];
			for (int i = 0; i < mOwned.Length; i++) mOwned[i] = theOwned;
		}

		private Material Own(int theIndex)
		{
			if (!mOwned[theIndex])
			{
				Material aShared = mMaterials[theIndex];
				mMaterials[theIndex] = aShared != null ? new Material(aShared) : new Material(Shader.Find("Standard"));
				mOwned[theIndex] = true;
			}
			return mMaterials[theIndex];
		}

		/** The world box the renderer covers (a point at its position unless a subclass knows better). */
		internal virtual Bounds WorldBounds
		{
			get { return new Bounds(ReferenceEquals(transform, null) ? Vector3.zero : transform.position, Vector3.zero); }
		}

		/** Enabled, on an active object, and inside the view of an enabled camera whose culling mask has the object's layer. */
		public bool isVisible
		{
			get
			{
				if (!enabled || ReferenceEquals(gameObject, null) || !gameObject.activeInHierarchy) return false;
				Bounds aBounds = WorldBounds;
				int aLayerBit = 1 << gameObject.layer;
				foreach (Camera aCamera in FindObjectsOfType<Camera>())
				{
					if (aCamera.isActiveAndEnabled && (aCamera.cullingMask & aLayerBit) != 0 && aCamera.ViewBounds().Intersects(aBounds)) return true;
				}
				return false;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		internal override Bounds WorldBounds
		{
			get
			{
				Vector3 aPosition = ReferenceEquals(transform, null) ? Vector3.zero : transform.position;
				if (sprite == null) return new Bounds(aPosition, Vector3.zero);
				Bounds aLocal = sprite.LocalBounds;
				return new Bounds(aPosition + aLocal.center, aLocal.size);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	/** Named float, colour and texture properties; colours nobody set read as white. */
	public class Material : Object
	{
		private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();

		private Material() : this(Shader.Find("Standard"))
		{
		}

		public Material(Shader theShader)
		{
			shader = theShader;
			name = theShader != null ? theShader.name : string.Empty;
		}

		public Material(Material theSource)
		{
			name = theSource.name;
			shader = theSource.shader;
			foreach (KeyValuePair<string, float> aPair in theSource.mFloats) mFloats[aPair.Key] = aPair.Value;
			foreach (KeyValuePair<string, Color> aPair in theSource.mColors) mColors[aPair.Key] = aPair.Value;
			foreach (KeyValuePair<string, Texture> aPair in theSource.mTextures) mTextures[aPair.Key] = aPair.Value;
			foreach (KeyValuePair<string, Vector2> aPair in theSource.mOffsets) mOffsets[aPair.Key] = aPair.Value;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 anOffset;
				return mOffsets.TryGetValue("_MainTex", out anOffset) ? anOffset : Vector2.zero;
			}
			set { mOffsets["_MainTex"] = value; }
		}

		public void SetFloat(string theName, float theValue) { mFloats[theName] = theValue; }

		public float GetFloat(string theName)
		{
			float aValue;
			return mFloats.TryGetValue(theName, out aValue) ? aValue : 0f;
		}

		public void SetColor(string theName, Color theValue) { mColors[theName] = theValue; }

		public Color GetColor(string theName)
		{
			Color aValue;
			return mColors.TryGetValue(theName, out aValue) ? aValue : new Color(1f, 1f, 1f, 1f);
		}

		public void SetTexture(string theName, Texture theValue) { mTextures[theName] = theValue; }

		public Texture GetTexture(string theName)
		{
			Texture aValue;
			return mTextures.TryGetValue(theName, out aValue) ? aValue : null;
		}
	}

	/** Shader.Find gives one instance per name, so shaders compare by reference as in Unity. */
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		public static Shader Find(string theName)
		{
			if (theName == null) return null;
			lock (sShaders)
			{
				Shader aShader;
				if (!sShaders.TryGetValue(theName, out aShader))
				{
					aShader = new Shader();
					aShader.name = theName;
					sShaders.Add(theName, aShader);
				}
				return aShader;
			}
		}

		public bool isSupported { get { return true; } }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	/** A readable texture: width * height pixels, row by row from the bottom-left. */
	public class Texture2D : Texture
	{
		private Color[] mPixels;

		private Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int theWidth, int theHeight)
		{
			if (theWidth < 0 || theHeight < 0) throw new ArgumentException("Texture size must not be negative");
			width = theWidth;
			height = theHeight;
			mPixels = new Color[theWidth * theHeight];
		}

		public Color[] GetPixels(int theX, int theY, int theBlockWidth, int theBlockHeight)
		{
			if (theX < 0 || theY < 0 || theBlockWidth < 0 || theBlockHeight < 0 || theX + theBlockWidth > width || theY + theBlockHeight > height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (" + theX + "," + theY + "," + theBlockWidth + "," + theBlockHeight + ") for " + width + "x" + height);
			}
			Color[] aResult = new Color[theBlockWidth * theBlockHeight];
			for (int aRow = 0; aRow < theBlockHeight; aRow++)
			{
				Array.Copy(mPixels, (theY + aRow) * width + theX, aResult, aRow * theBlockWidth, theBlockWidth);
			}
			return aResult;
		}

		public void SetPixels(Color[] theColors)
		{
			if (theColors == null || theColors.Length != mPixels.Length)
			{
				throw new ArgumentException("SetPixels needs " + mPixels.Length + " colours");
			}
			Array.Copy(theColors, mPixels, mPixels.Length);
		}

		/** Uploads to the GPU in Unity; here the pixels are already where GetPixels reads them. */
		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int theWidth, int theHeight, int theDepth)
		{
			width = theWidth;
			height = theHeight;
		}
	}

	/** A video: Play starts it and it plays for duration seconds of Time.time (a movie with no known duration ends at once). */
	public class MovieTexture : Texture
	{
		private bool mPlaying;
		private float mStartTime;

		public AudioClip audioClip { get; internal set; }
		public float duration { get; internal set; }

		public bool isPlaying
		{
			get { return mPlaying && Time.time < mStartTime + duration; }
		}

		public void Play()
		{
			mPlaying = true;
			mStartTime = Time.time;
		}
	}

	public static class Graphics
	{
		/** Draws theSource into theDest in Unity; nothing is drawn here. */
		public static void Blit(Texture theSource, RenderTexture theDest)
		{
		}

		public static void Blit(Texture theSource, RenderTexture theDest, Material theMaterial)
		{
		}
	}

	/** A part of a texture; pixelsPerUnit pixels make one world unit. */
	public class Sprite : Object
	{
		private Sprite()
		{
			texture = new Texture2D(0, 0);
		}

		public Texture2D texture { get; internal set; }
		public Rect rect { get { return mRect; } }
		public Rect textureRect { get { return mRect; } }

		internal Rect mRect;
		internal Vector2 mPivot;
		internal float mPixelsPerUnit = 100f;

		/** Local bounds in world units around the pivot (rect and pivot in pixels). */
		internal Bounds LocalBounds
		{
			get
			{
				float aScale = mPixelsPerUnit > 0f ? 1f / mPixelsPerUnit : 0f;
				Vector2 aSize = mRect.size * aScale;
				Vector2 aCenter = (mRect.size * 0.5f - mPivot) * aScale;
				return new Bounds(new Vector3(aCenter.x, aCenter.y, 0f), new Vector3(aSize.x, aSize.y, 0f));
			}
		}
	}

	public class ParticleSystem : Component
	{
		private bool mPlaying;
		private float mShapeRadius = 1f;
		private readonly Dictionary<int, Transform> mCollisionPlanes = new Dictionary<int, Transform>();

		/** Playing from Play until Stop (the systems loop). */
		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = true; }
		public void Stop() { mPlaying = false; }

		public ShapeModule shape { get { return new ShapeModule(this); } }
		public CollisionModule collision { get { return new CollisionModule(this); } }

		/** A view on the system: setting a value changes the system, as in Unity. */
		public struct ShapeModule
		{
			private readonly ParticleSystem mSystem;

			internal ShapeModule(ParticleSystem theSystem) { mSystem = theSystem; }

			public float radius
			{
				get { return mSystem.mShapeRadius; }
				set { mSystem.mShapeRadius = value; }
			}
		}

		public struct CollisionModule
		{
			private readonly ParticleSystem mSystem;

			internal CollisionModule(ParticleSystem theSystem) { mSystem = theSystem; }

			public void SetPlane(int theIndex, Transform theTransform)
			{
				mSystem.mCollisionPlanes[theIndex] = theTransform;
			}
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		/** Editor drawing: nothing is drawn. */
		public static void DrawCube(Vector3 theCenter, Vector3 theSize)
		{
		}
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public Font font { get; set; }
		public bool richText { get; set; } = true;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class AssetBundle : Object
	{
		internal readonly List<Object> mAssets = new List<Object>();

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> aResult = new List<T>();
			foreach (Object anAsset in mAssets)
			{
				T aTyped = anAsset as T;
				if (aTyped != null) aResult.Add(aTyped);
			}
			return aResult.ToArray();
		}
	}
}
