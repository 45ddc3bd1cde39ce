/*
 * Serializable wrapper around a button Transform. It finds the collider and InteractiveElement on
 * first use and caches them.
 */
using UnityEngine;

using Quavetro.Game.Base;

namespace Quavetro.Game.Gui
{
	[System.Serializable]
	public class CompositeButton
	{
		public Transform 			button;
		protected Collider2D 		collider;
		protected InteractiveElement action;
		
		/// <summary>
		/// Returns "empty_object" when no button is assigned.
		/// </summary>
		public string 				Name 
		{
			get
			{
				if (button)
				{
					return button.name;
				}
				return "empty_object";
			}
		}

		public Transform Parent
		{
			get
			{
				if (button) 
				{
					return button.parent;
				}
				Debug.Log("empty button!");
				return null;
			}
		}
		
		public bool Enable
		{
			get
			{
				// The collider is cached only by the setter, so before the first set this reports
				// false even if the collider is enabled.
				if (collider)
				{
					return collider.enabled;
				}
				return false;
			}
			set
			{
				if (collider)
				{
					collider.enabled = value;
				}
				else
				{
					// On the first set, caches the Collider2D; the button must be assigned and
					// carry one.
					collider = button.GetComponent<Collider2D>();
					collider.enabled = value;
				}
			}
		}
		
		public void SetSprite(Sprite spr)
		{
			if (action)
			{
				action.GetComponent<SpriteRenderer>().sprite = spr;
			}
			else
			{
				// On the first call, caches the InteractiveElement whose SpriteRenderer receives
				// the sprite.
				action = (InteractiveElement)button.GetComponent(typeof(InteractiveElement));
				action.GetComponent<SpriteRenderer>().sprite = spr;
			}
		}
	}
}
