using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class DungeonBehaviour
	{
		private Vector3 fxPos;
	}
}
