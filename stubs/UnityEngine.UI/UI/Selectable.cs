// Stand-in for UnityEngine.UI.Selectable, Navigation, ColorBlock and SpriteState (Unity UI).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Explicit neighbours used when moving the selection with a pad or the keyboard.</summary>
	[Serializable]
	public struct Navigation
	{
		public Selectable selectOnUp { get; set; }

		public Selectable selectOnDown { get; set; }

		public Selectable selectOnLeft { get; set; }

		public Selectable selectOnRight { get; set; }
	}

	/// <summary>Tints of a selectable's target graphic by state.</summary>
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }

		public Color highlightedColor { get; set; }

		public Color pressedColor { get; set; }

		public Color disabledColor { get; set; }

		public float colorMultiplier { get; set; }

		public float fadeDuration { get; set; }
	}

	/// <summary>Sprites of a selectable's image by state.</summary>
	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }

		public Sprite pressedSprite { get; set; }

		public Sprite disabledSprite { get; set; }
	}

	/// <summary>Base of the UI controls that can be selected and be made non-interactable.</summary>
	public class Selectable : UIBehaviour
	{
		private bool mInteractable = true;
		private Navigation mNavigation;
		private ColorBlock mColors = CreateDefaultColors();
		private SpriteState mSpriteState;
		private Graphic mTargetGraphic;

		public bool interactable
		{
			get { return mInteractable; }
			set
			{
				if (mInteractable == value)
				{
					return;
				}
				mInteractable = value;
				// A control that stops being interactable loses the selection
				EventSystem aEventSystem = EventSystem.current;
				if (!mInteractable && aEventSystem != null && aEventSystem.currentSelectedGameObject == gameObject)
				{
					aEventSystem.SetSelectedGameObject(null);
				}
			}
		}

		public Navigation navigation
		{
			get { return mNavigation; }
			set { mNavigation = value; }
		}

		public ColorBlock colors
		{
			get { return mColors; }
			set { mColors = value; }
		}

		public SpriteState spriteState
		{
			get { return mSpriteState; }
			set { mSpriteState = value; }
		}

		/// <summary>The target graphic as an Image; on a fresh control, the Image on the same object.</summary>
		public Image image
		{
			get
			{
				if (mTargetGraphic == null)
				{
					mTargetGraphic = GetComponent<Image>();
				}
				return mTargetGraphic as Image;
			}
			set { mTargetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			return mInteractable;
		}

		/// <summary>Makes this the EventSystem's selected object.</summary>
		public virtual void Select()
		{
			EventSystem aEventSystem = EventSystem.current;
			if (aEventSystem == null || aEventSystem.alreadySelecting)
			{
				return;
			}
			aEventSystem.SetSelectedGameObject(gameObject);
		}

		private static ColorBlock CreateDefaultColors()
		{
			ColorBlock aColors = new ColorBlock();
			aColors.normalColor = new Color(1f, 1f, 1f, 1f);
			aColors.highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
			aColors.pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
			aColors.disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f);
			aColors.colorMultiplier = 1f;
			aColors.fadeDuration = 0.1f;
			return aColors;
		}
	}
}
