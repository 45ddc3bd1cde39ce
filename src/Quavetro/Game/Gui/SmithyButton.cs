/*
 * Element that shows the close sprite after Awake and switches between the open and close sprites
 * through Open and Close.
 */
using Quavetro.Game;
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Gui
{
	public class SmithyButton: ActiveElement
	{
        #region Fields

        public Sprite close;
	    public Sprite open;

	    private SpriteRenderer spriteRenderer;
        #endregion
        protected override void Awake()
	    {
	        base.Awake();

	        // The renderer is taken from the same object. Open and Close skip the swap when it is
	        // missing.
	        if (GetComponent<SpriteRenderer>() != null) spriteRenderer = GetComponent<SpriteRenderer>();
	        spriteRenderer.sprite = close;
        }

        public void Open()
        {
            if (spriteRenderer != null) spriteRenderer.sprite = open;
        }

        public void Close()
        {
            if (spriteRenderer != null) spriteRenderer.sprite = close;
        }
	}
}
