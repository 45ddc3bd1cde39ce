/*
 * Button that shows normal, hover and press sprites once all three sprites and the renderer are
 * assigned.
 */
namespace Quavetro.Game.Gui
{
	using Quavetro.Game.Utils;
	using Quavetro.Game.Base;
	using UnityEngine;

	public class MultiSpriteButton : InteractiveElement
	{
        #region Fields

        public SpriteRenderer spriteRenderer;
		public Sprite normalImg;
		public Sprite hoverImg;
		public Sprite pressImg;

		public bool isInitialize = false;

		protected override void Awake ()
		{
			base.Awake ();

			if (spriteRenderer != null && normalImg != null && hoverImg != null && pressImg != null)
			{
				spriteRenderer.sprite = normalImg;
				isInitialize = true;
			}

			if (!isInitialize && DLog.isDebug)
				Debug.Log (DLog.gui + name + " is not initialize!");
		}

		public override void OnPointerEnter ()
		{
			base.OnPointerEnter ();
			if (ActionEnable && isInitialize)
				spriteRenderer.sprite = hoverImg;
		}

		/// <summary>
		/// Does not call the base method, so a press only shows the press sprite; no DoAction,
		/// repeat timer or press flag is set here.
		/// </summary>
		public override void OnPressDown ()
		{
			if (ActionEnable && isInitialize)
				spriteRenderer.sprite = pressImg;
		}

		public override void OnPressUp ()
		{
			base.OnPressUp ();
			// Handlers subscribed through ButtonDownEvent run on release, after the base method
			// raises ButtonUpEvent.
			if (ActionEnable && mButtonDownEvent != null)
				mButtonDownEvent();
		}

		public override void OnPointerLeave ()
		{
			base.OnPointerLeave ();
			// this != null uses Unity's comparison, which is false for a destroyed object.
			if (isInitialize && this != null)
				spriteRenderer.sprite = normalImg;
		}
        #endregion
	}
}
