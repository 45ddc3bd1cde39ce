/*
 * Shows the tip while the base player checks pass and the linked door is assigned, not yet opened,
 * and its component is active and enabled.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class DoorSceneTip : SceneTip
	{
		[FieldName("Door View")]
		[SerializeField]
		private BaseDoor mDoorView;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;
			
			if (this.mDoorView == null || this.mDoorView.Opened || !this.mDoorView.isActiveAndEnabled)
				return false;

			return true;
		}
	}
}
