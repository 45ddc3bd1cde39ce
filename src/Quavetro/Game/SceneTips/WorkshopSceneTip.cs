/*
 * Shows a create, upgrade or craft tip for a workshop, picked by the configured mode, to a nearby
 * player who is not turned.
 */
using Engine.Attributes;
using Quavetro.Game.Buildings;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class WorkshopSceneTip : SceneTip
	{
		[SerializeField]
		[FieldName("Workshop View")]
		private WorkshopBehaviour mWorkshopView;

		[SerializeField]
		[FieldName("Mode")]
		private Mode mMode;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			if (this.mWorkshopView == null || this.mWorkshopView.Workshop == null)
				return false;
			
			if (this.mPlayerBehaviour == null || this.mPlayerBehaviour.Controller == null || this.mPlayerBehaviour.Controller.Turned)
				return false;
			
			var workshop = this.mWorkshopView.Workshop;

			switch (this.mMode)
			{
				case Mode.Create:
					return workshop.Level == 0;

				case Mode.Upgrade:
					// An upgrade needs a next level entry: with Data.Count 3, levels 1 and 2
					// qualify and level 3 does not.
					return workshop.Level > 0 && workshop.Level < workshop.Data.Count;

				case Mode.Craft:
					// Crafting is offered at any level above zero, including the top one.
					return workshop.Level > 0;
			}
			
			// Any mode value other than these three hides the tip.
			return false;
		}

		public enum Mode
		{
			Create,
			Upgrade,
			Craft
		}
	}
}
