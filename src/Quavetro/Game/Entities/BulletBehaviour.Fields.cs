using UnityEngine;

namespace Quavetro.Game.Entities
{
	public partial class BulletBehaviour
	{
		private Vector2 mStartPosition;
		private Vector2 mEndPosition;
	}
}
