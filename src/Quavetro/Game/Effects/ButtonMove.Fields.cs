using UnityEngine;

namespace Quavetro.Game.Effects
{
	public partial class ButtonMove
	{
		private Vector3 startPos_;
		[SerializeField]
		private Vector3 endPos;
	}
}
