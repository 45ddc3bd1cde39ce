/*
 * Shows the tip when a living player who owns the land they stand on, and who is not turned, is
 * near a raven that sits on its stick.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class RavenSceneTip : SceneTip
	{
		[FieldName("Raven Stick View")]
		[SerializeField]
		private RavenStickBehaviour mRavenStickView;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			var player = this.mPlayerBehaviour != null ? this.mPlayerBehaviour.Player : null;

			// These checks always run, whatever the inherited condition flags say.
			if (player == null || !player.Alive || !player.OwnsLand(player.Land))
				return false;

			// A missing controller does not hide the tip here; only a turned one does.
			if (this.mPlayerBehaviour != null && this.mPlayerBehaviour.Controller != null && this.mPlayerBehaviour.Controller.Turned)
				return false;
			
			var raven = this.mRavenStickView != null ? this.mRavenStickView.RavenView : null;

			if (raven == null)
				return false;
			
			return raven.CurrentState == RavenBehaviour.State.Sit;
		}
	}
}
