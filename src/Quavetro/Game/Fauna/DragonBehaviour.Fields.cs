using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public partial class DragonBehaviour
	{
		private Vector2 mBeginPosition;
		private Vector2 mEndPosition;
		private Vector2 mTargetPosition;
		private Vector2 mMoverBegin;
		private Vector2 mMoverAnchor;
		private Vector2 mMoverEnd;
	}
}
