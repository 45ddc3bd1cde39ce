/*
 * Lets the player sit on this chair when the element's post action runs. In multiplayer it first
 * asks whether the player may sit and logs a busy message if not; otherwise the local player's
 * sitting behaviour handles it.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Gui;
using Quavetro.Game.Players;
using Quavetro.Game.Scenes;

namespace Quavetro.Game.Entities
{
	public class ChairTrigger : SubActiveElement
	{
		/// <summary>
		/// Посетитель сидит лицом налево?
		/// </summary>
		public bool lookLeft = false;

		protected override void Awake()
		{
			base.Awake ();
			PostAction = this.SitdownAction;
		}

		private bool SitdownAction()
		{
			if (GM.IsMultiplayer ())
			{
				// On refusal the action returns false after logging, without trying to sit.
				if (!Kernel.Multiplayers.CanPlayerSit (-1))
				{
					ButtonsPanel.LogMessageId (Kernel.Config.GameLog.PlaceBusyByPlayer);

					return false;
				}

				return Kernel.Multiplayers.PlayerSitdown ();
			}

			return Kernel.GameSession.Actors.Player.Behaviour.Controller.GetBehaviour<SittingBehaviour>().Sitdown(null);
		}
	}
}
