/*
 * Moves the player through a portal between dungeons and workshops by adding its own handler to
 * the inherited move-up event when constructed.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Players;

namespace Quavetro.Game.Entities
{
	public class Portal : BaseDoor
	{
		public Portal()
		{
			MoveUpEvent += OnMoveUp;
		}

        private void OnMoveUp(BaseDoor theDoor)
        {
            // Does nothing without a scene loader, game session or player, or when the current
            // location is neither a dungeon nor a workshop.
            if(mSceneLoader == null || mGameSession == null)
            {
                return;
            }

            Player player = Player;
            if(player == null)
            {
                return;
            }

            Location location = mSceneLoader.location;
            Land land = mSceneLoader.CurrentLand;
            if (Locations.IsDungeon(location))
            {
                // From a dungeon on land the player does not own, the target becomes the workshop
                // of the player's home land.
                if(!player.OwnsLand(land))
                {
                    land = player.HomeLand;
                }

                location = Base.Lands.GetWorkshop(land);

                // Both branches stop player control and set the Portal start anchor before
                // switching scenes.
                player.Behaviour.StopController();
                player.StartAnchor = Player.LocationAnchor.Portal;
                mSceneLoader.SwitchToScene(location);
            }
            else if (Locations.IsWorkshop(location))
            {
                player.Behaviour.StopController();
                player.StartAnchor = Player.LocationAnchor.Portal;
                mSceneLoader.SwitchToScene(player.PortalLocation);
            }
        }
	}
}
