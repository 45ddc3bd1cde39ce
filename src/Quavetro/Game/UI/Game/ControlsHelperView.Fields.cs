using UnityEngine;

namespace Quavetro.Game.UI.Game
{
	public partial class ControlsHelperView
	{
		[SerializeField]
		private Vector3 floatingPickUpOffset;
		[SerializeField]
		private Vector3 floatingUseOffset;
		[SerializeField]
		private Vector3 floatingMakeOffset;
	}
}
