/*
 * Shows the tip while a nearby player has a controller and is not sitting.
 */
using Quavetro.Game.Players;
using Quavetro.Game.Session;

namespace Quavetro.Game.SceneTips
{
	public class ThroneSceneTip : SceneTip
	{
		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			return (this.mPlayerBehaviour != null) && (this.mPlayerBehaviour.Controller != null) && !this.mPlayerBehaviour.Controller.Sitting;
		}
	}
}
