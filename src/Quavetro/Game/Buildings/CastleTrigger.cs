/*
 * A castle's hit-point trigger: when pressed, it makes the local player's controller target this
 * game object, then runs the base press handling.
 */
using UnityEngine;
using Quavetro.Entities;
using Quavetro.Game;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Buildings
{
    public class CastleTrigger : HpOwnerTrigger
    {
        public CastleTrigger () :
            base ()
        {
        }

        public override void OnPressDown()
        {
            // Each link of the session chain is null-checked; without an owner from Initilize,
            // targeting is skipped but the base handler still runs.
            var player = (mGameSession != null && mGameSession.Actors != null) ? mGameSession.Actors.Player : null;
            if (mHpOwner != null && player != null && player.Controller != null)
            {
                player.Controller.Target = gameObject;
            }
            base.OnPressDown();
        }

        public override void OnPressUp()
        {
            base.OnPressUp();
        }

        public void Initilize(HpOwner theHealthOwner)
        {
            mHpOwner = theHealthOwner;

            // The cursor is updated only when the player owns the current land.
            if (Kernel.GameSession.Actors.Player.OwnsLand(Kernel.SceneLoader.CurrentLand))
            {
                UpdateCursor();
            }
        }
    }
}
