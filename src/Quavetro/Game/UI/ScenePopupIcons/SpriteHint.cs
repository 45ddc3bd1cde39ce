using System;
using UnityEngine;

namespace Quavetro.Game.UI.ScenePopupIcons
{
	/// <summary>
	/// A popup icon and the condition that shows it.
	/// </summary>
	[Serializable]
	public class SpriteHint
	{
		public HintType Type;
		public SpriteRenderer Sprite;
	}
}
