/*
 * Shows the tip only while the base player checks pass and the linked chest exists, has been
 * created, is closed and is not locked.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class ChestSceneTip : SceneTip
	{
		[FieldName("Chest View")]
		[SerializeField]
		private ChestBehaviour mChestView;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;
			
			var chest = (this.mChestView != null) ? this.mChestView.Chest : null;

			if (chest == null || !chest.Created || !chest.Closed || chest.Locked)
				return false;
			
			return true;
		}
	}
}
