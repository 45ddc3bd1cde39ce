/*
 * Sets a sprite's alpha while keeping its RGB, by assigning a whole new color.
 */
using UnityEngine;

using Engine.Common;

using Quavetro.Game.Rpgs;
using DG.Tweening;
using Engine;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Entities
{
	public static class SprExt
	{
		public static void ChangeAlpha(this SpriteRenderer spr, float a)
		{
			Color c = spr.color;
			spr.color = new Color(c.r, c.g, c.b, a);
		}
	}
}
