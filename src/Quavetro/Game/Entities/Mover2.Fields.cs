using UnityEngine;

namespace Quavetro.Game.Entities
{
	public partial class Mover2
	{
		private Vector2 mBegin;
		private Vector2 mEnd;
	}
}
