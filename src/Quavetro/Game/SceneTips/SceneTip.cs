/*
 * Base for proximity tips. A 2D trigger stores the player that enters and starts the periodic
 * check, then clears both on exit. CheckConditions needs that player and each check whose
 * inspector flag is set. Subclasses call it first and then add their own tests.
 */
using Engine.Attributes;
using Quavetro.Game.Players;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class SceneTip : BaseSceneTip
	{
		[SerializeField]
		[FieldName("Land Owner Condition")]
		protected bool mLandOwnerCondition;

		[SerializeField]
		[FieldName("Player Alive Condition")]
		protected bool mPlayerAliveCondition;

		[SerializeField]
		[FieldName("Player Not Turned Condition")]
		protected bool mPlayerNotTurnedCondition;

		/// <summary>
		/// Set only when a player with HP above zero enters. Null means no player is nearby, which
		/// makes every check fail.
		/// </summary>
		protected PlayerBehaviour mPlayerBehaviour = null;

		protected override void OnExpose()
		{
			base.OnExpose();
		}

		protected override void OnDispose()
		{
			this.mPlayerBehaviour = null;

			base.OnDispose();
		}

		protected override void Update()
		{
			base.Update();
			
			// Advances the check timer each frame; trigger entry starts the timer and trigger exit
			// stops it.
			this.mCheckQuant.Update(Time.deltaTime);
		}

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;
			
			if (this.mPlayerBehaviour == null)
				return false;

			var player = this.mPlayerBehaviour.Player;

			if (this.mPlayerAliveCondition)
			{
				if (player == null || !player.Alive)
					return false;
			}

			if (this.mLandOwnerCondition)
			{
				if (player == null || !player.OwnsLand(player.Land))
					return false;
			}

			if (this.mPlayerNotTurnedCondition)
			{
				// With this flag set, a missing controller fails the check just as a turned one
				// does.
				if (this.mPlayerBehaviour.Controller == null || this.mPlayerBehaviour.Controller.Turned)
					return false;
			}

			return true;
		}

		protected virtual void OnTriggerEnter2D(Collider2D theOther)
		{
			var playerBehaviour = theOther.GetComponentInChildren<PlayerBehaviour>();

			if (playerBehaviour != null)
			{
				// A player with zero HP who enters does not arm the tip.
				if (playerBehaviour.Hp > 0)
				{
					this.mPlayerBehaviour = playerBehaviour;

					InvalidateState();
					
					this.mCheckQuant.Start();
				}
			}
		}

		protected virtual void OnTriggerExit2D(Collider2D theOther)
		{
			var playerBehaviour = theOther.GetComponentInChildren<PlayerBehaviour>();

			if (playerBehaviour != null)
			{
				// Any player leaving clears the stored player, without comparing it to the one
				// stored.
				if (this.mPlayerBehaviour != null)
				{
					this.mPlayerBehaviour = null;
					
					InvalidateState();
					
					this.mCheckQuant.Stop();
				}
			}
		}
	}
}
