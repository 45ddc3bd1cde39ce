using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public partial class Bee
	{
		private Vector2 mBegin;
		private Vector2 mEnd;
	}
}
