// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a view scrolled over a content rectangle.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The view is this object's rectangle; the content hangs from the view's top-left corner and is moved
	/// by its anchored position (left for scrolling right, up for scrolling down). Sizes are the sizeDelta.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		private RectTransform mContent;

		public RectTransform content
		{
			get { return mContent; }
			set { mContent = value; }
		}

		/// <summary>0 with the content's left edge in view, 1 with its right edge in view.</summary>
		public float horizontalNormalizedPosition
		{
			get
			{
				float aHidden = HiddenSize(0);
				return aHidden > 0f ? Clamp01(-mContent.anchoredPosition.x / aHidden) : 0f;
			}
			set
			{
				float aHidden = HiddenSize(0);
				if (aHidden > 0f)
				{
					Vector2 aPosition = mContent.anchoredPosition;
					mContent.anchoredPosition = new Vector2(-Clamp01(value) * aHidden, aPosition.y);
				}
			}
		}

		/// <summary>1 with the content's top edge in view, 0 with its bottom edge in view.</summary>
		public float verticalNormalizedPosition
		{
			get
			{
				float aHidden = HiddenSize(1);
				return aHidden > 0f ? Clamp01(1f - mContent.anchoredPosition.y / aHidden) : 1f;
			}
			set
			{
				float aHidden = HiddenSize(1);
				if (aHidden > 0f)
				{
					Vector2 aPosition = mContent.anchoredPosition;
					mContent.anchoredPosition = new Vector2(aPosition.x, (1f - Clamp01(value)) * aHidden);
				}
			}
		}

		// How much of the content is out of view along the axis (0: x, 1: y)
		private float HiddenSize(int theAxis)
		{
			RectTransform aView = transform as RectTransform;
			if (mContent == null || aView == null)
			{
				return 0f;
			}
			return theAxis == 0 ? mContent.sizeDelta.x - aView.sizeDelta.x : mContent.sizeDelta.y - aView.sizeDelta.y;
		}

		private static float Clamp01(float theValue)
		{
			return theValue < 0f ? 0f : (theValue > 1f ? 1f : theValue);
		}
	}
}
