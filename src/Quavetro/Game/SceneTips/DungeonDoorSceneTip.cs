/*
 * Shows an up or down arrow tip for an opened dungeon door. The configured mode picks the
 * direction, and the tip needs that direction to be available and the door's arrows to be visible.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class DungeonDoorSceneTip : SceneTip
	{
		[SerializeField]
		[FieldName("Door View")]
		private DungeonDoor mDoorView;

		[SerializeField]
		[FieldName("Mode")]
		private Mode mMode;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;
			
			if (this.mDoorView == null || !this.mDoorView.Opened)
				return false;

			switch (this.mMode)
			{
				case Mode.Up:
					return this.mDoorView.AvailableUp && this.mDoorView.ArrowsVisibility;

				case Mode.Down: 
					return this.mDoorView.AvailableDown && this.mDoorView.ArrowsVisibility;
			}

			// Any mode value other than Up or Down hides the tip.
			return false;
		}

		public enum Mode
		{
			Up,
			Down
		}
	}
}
