// Stand-in for UnityEngine.UI.Image (Unity UI): shows a sprite, possibly sliced or partly filled.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		private Sprite mSprite;
		private Type mType = Type.Simple;
		private float mFillAmount = 1f;

		public Sprite sprite
		{
			get { return mSprite; }
			set { mSprite = value; }
		}

		public Type type
		{
			get { return mType; }
			set { mType = value; }
		}

		/// <summary>Filled part, kept in [0, 1].</summary>
		public float fillAmount
		{
			get { return mFillAmount; }
			set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		/// <summary>Sizes the rectangle to the sprite's pixel size.</summary>
		public void SetNativeSize()
		{
			RectTransform aRectTransform = rectTransform;
			if (mSprite == null || aRectTransform == null)
			{
				return;
			}
			Rect aRect = mSprite.rect;
			aRectTransform.anchorMax = aRectTransform.anchorMin;
			aRectTransform.sizeDelta = new Vector2(aRect.width, aRect.height);
		}
	}
}
