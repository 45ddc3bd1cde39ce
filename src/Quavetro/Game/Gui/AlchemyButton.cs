/*
 * Shows either the open or the closed sprite renderer; both calls do nothing unless both renderers
 * are assigned.
 */
using UnityEngine;
using Quavetro.Game.Base;

namespace Quavetro.Game.Gui
{
    public class AlchemyButton : ActiveElement
	{
		public SpriteRenderer open;
		public SpriteRenderer close;

		public void Open ()
		{
			if (open != null && close != null) {
				open.enabled = true;
				close.enabled = false;
			}
		}

		public void Close ()
		{
			if (open != null && close != null) {
				open.enabled = false;
				close.enabled = true;
			}
		}
	}

}
