/*
 * Swaps a UI Button's sprites for one of three skill states and reports hover or selection to the
 * parent SkillPanel. Awake caches the Button and the panel and applies the sprites. Update calls
 * UpdateState each frame, but it only does work while mInvalidState is set. Pointer enter and
 * select both pass row to SkillPanel.EventSelectSkillButton.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
	[RequireComponent(typeof(Image))]
	[AddComponentMenu("UI/Engine/SkillComponent")]
    [RequireComponent(typeof(Button))]
    public class SkillComponent : MonoBehaviour, IPointerEnterHandler, ISelectHandler
	{
		public enum States
		{
			Disabled,
			Inactive,
			Active
		}
		
		public int row;
		
		[SerializeField()]
		[Engine.Attributes.FieldName("Inactive Image")]
		private Sprite mInactiveImage;

		[Engine.Attributes.FieldName("Inactive Highlight Image")]
		[SerializeField()]
		private Sprite mInactiveHighlightImage;

		[Engine.Attributes.FieldName("Active Image")]
		[SerializeField()]
		private Sprite mActiveImage;

		[Engine.Attributes.FieldName("Active Highlight Image")]
		[SerializeField()]
		private Sprite mActiveHighlightImage;

		[Engine.Attributes.FieldName("Disabled Image")]
		[SerializeField()]
		private Sprite mDisabledImage;

		[SerializeField()]
		[Engine.Attributes.FieldName("Disabled Highlight Image")]
		private Sprite mDisabledHighlightImage;

		/// <summary>
		/// Dirty flag checked by UpdateState; because it starts true, the first call applies the
		/// sprites.
		/// </summary>
		private bool mInvalidState = true;

		private UnityEngine.UI.Button mButton;

		private SpriteState mSpriteState = new SpriteState();

		/// <summary>
		/// Not assigned anywhere in this class, so it keeps its default, Disabled, and Awake
		/// applies the disabled sprites.
		/// </summary>
		private States mState;

        private SkillPanel skillPanel;

        /// <summary>
        /// Reads and writes Button.interactable. It reads false when there is no Button, and writes
        /// are dropped in that case.
        /// </summary>
        public bool Enabled
		{
			get
			{
                return mButton != null && mButton.interactable;
			}

			set
			{
				if (mButton != null && mButton.interactable != value)
				{
                    mButton.interactable = value;
				}
			}
		}

		void Awake()
		{
            skillPanel = GetComponentInParent<SkillPanel>();
            this.mButton = this.GetComponent<UnityEngine.UI.Button>();
            UpdateState();
		}

		void Update()
		{
			UpdateState();
		}

		public void UpdateState()
		{
			if (!this.mInvalidState)
			{
				return;
			}

			this.mInvalidState = false;

			if (this.mButton == null)
			{
				return;
			}

            
			// Each state sets the normal sprite plus the highlighted, pressed and disabled
			// sprites. SpriteState is a struct, so it is assigned back to mButton.spriteState for
			// the change to take effect.
			switch (this.mState)
			{
				case States.Disabled:
                    mButton.image.sprite = mDisabledImage;
					mSpriteState.highlightedSprite = mDisabledHighlightImage;
					mSpriteState.disabledSprite = mDisabledImage;
					mSpriteState.pressedSprite = mDisabledImage;
					mButton.spriteState = mSpriteState;
					break;

				case States.Inactive:
                    mButton.image.sprite = mInactiveImage;
					mSpriteState.highlightedSprite = mInactiveHighlightImage;
					mSpriteState.disabledSprite = mInactiveImage;
					mSpriteState.pressedSprite = mInactiveImage;
					mButton.spriteState = mSpriteState;
					break;

				case States.Active:
                    mButton.image.sprite = mActiveImage;
					mSpriteState.highlightedSprite = mActiveHighlightImage;
					mSpriteState.disabledSprite = mActiveImage;
					mSpriteState.pressedSprite = mActiveImage;
					mButton.spriteState = mSpriteState;
					break;
			}
		}

        /// <summary>
        /// row must be a valid index into the panel's mDecoratorSkills; mouse hover and navigation
        /// selection pick the same bar.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            skillPanel.EventSelectSkillButton(row);
        }

        public void OnSelect(BaseEventData eventData)
        {
            skillPanel.EventSelectSkillButton(row);
        }
    }
}
