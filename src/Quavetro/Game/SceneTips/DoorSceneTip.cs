using Quavetro.Engine;
using Quavetro.Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Houses;
using Quavetro.Game.Installations;
using Quavetro.Game.Mining;
using Quavetro.Game.Players;
using Quavetro.Game.Storage;
using Quavetro.Game.Workshops;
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
