/*
 * Shows the tip while the base checks pass and the safe room's chest exists and is closed.
 */
using Engine.Attributes;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class SafeSceneTip : SceneTip
	{
		[SerializeField]
		[FieldName("Safe Room")]
		private SafeRoom mSafeRoom;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			return this.mSafeRoom != null && this.mSafeRoom.Chest != null && this.mSafeRoom.Chest.Closed;
		}
	}
}
