/*
 * Lets a press on a creature make it the player's target: the press sets the player's controller
 * target to this game object before the base press handling runs. Initialize takes the hit-point
 * owner from the creature's behaviour.
 */
using Quavetro.Entities;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using UnityEngine;


namespace Quavetro.Game.Fauna
{
    public class CreatureTrigger : HpOwnerTrigger
    {
        protected CreatureBehaviour mBehaviour;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mBehaviour = null;
        }

        // Событие - ПЕРВОЕ нажатие на существо - по умолчанию - атаковать
        public override void OnPressDown()
        {
            // If the session or its Actors is null, no player is found and only the base handling
            // runs.
            Player aPlayer = mGameSession != null && mGameSession.Actors != null ? mGameSession.Actors.Player : null;

            // цель - атаковать
            if (aPlayer != null && aPlayer.Controller != null) {
                aPlayer.Controller.Target = gameObject;
            }

            base.OnPressDown();
        }

        public void Initialize(CreatureBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;
            // With a null behaviour, mHpOwner keeps its previous value.
            if (mBehaviour != null) {
                mHpOwner = mBehaviour.HpOwner;
            }
        }
    }
}
