using UnityEngine;

namespace Quavetro.Game.Entities
{
	public partial class SceneCamera
	{
		private Vector2 mCameraPosition;
	}
}
