using UnityEngine;

namespace Quavetro.Game.Scenes
{
	public partial class SceneSettings
	{
		public Vector2[] startPlayerPosition;
	}
}
