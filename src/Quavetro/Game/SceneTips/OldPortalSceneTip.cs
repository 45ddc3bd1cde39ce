/*
 * Shows the tip only when the player in the trigger belongs to a team whose portal state is Open.
 * A missing player, a missing team or any other state hides it.
 */
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Teams;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class OldPortalSceneTip : SceneTip
	{
		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;
			
			var team = (this.mPlayerBehaviour != null && this.mPlayerBehaviour.Player != null) ? this.mPlayerBehaviour.Player.Team : null;

			if (team == null || team.PortalState != Team.AsgardPortalState.Open)
				return false;
			
			return true;
		}
	}
}
