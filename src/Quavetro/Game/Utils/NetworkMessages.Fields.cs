using UnityEngine;

namespace Quavetro.Game.Utils
{
	public partial class MessageEnemy
	{
		public struct EnemyData
		{
			public int ID;
			public Vector2 position;
			public float moverTargetPosition;
			public float speed;
			public int moverAnimationId;
			public int animationId;
			public bool animationLoop;
			public bool isFacingLeft;
			public bool isHidden;
			public int boundLayer;
			public int Hp;
			public int Level;
		}

		public EnemyData[] data;
	}
}
