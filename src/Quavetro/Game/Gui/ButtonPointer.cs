/*
 * Swaps the sprite on this element's SpriteRenderer and reruns Awake so the element is set up
 * again for the new sprite. The five sprite fields are candidates to pass to SetImg.
 */
using UnityEngine;

using Quavetro.Game.Base;

namespace Quavetro.Game.Gui
{
	public class ButtonPointer : ActiveElement
	{
		public Sprite 	imgSiberia;
		public Sprite	imgStone;
		public Sprite 	imgSwamp;
		public Sprite 	imgForest;
		public Sprite 	imgTown;
		
		public void SetImg(Sprite spr)
		{
			// Without a SpriteRenderer the call changes nothing.
			if (GetComponent<SpriteRenderer>())
			{
				SpriteRenderer image = GetComponent<SpriteRenderer>();
				image.sprite = spr;
				Awake(); // Сброс шейдера и параметров
			}
		}
	}
}
