using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public partial class FaunaGridPoint
	{
		public Vector2 Position;
	}
}
