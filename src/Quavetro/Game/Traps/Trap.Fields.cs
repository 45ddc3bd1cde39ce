using UnityEngine;

namespace Quavetro.Game.Traps
{
	public partial class Trap
	{
		private Vector2 mPosition;
	}
}
