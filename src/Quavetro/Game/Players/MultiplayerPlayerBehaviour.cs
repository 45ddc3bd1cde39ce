/*
 * Wires an actor into multiplayer input: Initialize hooks a child InteractiveElement so mouse
 * attacks pass through OnPlayerAttack and hovering shows or hides a health bar. A shield flag set
 * from outside is reported through IsShieldActivated.
 */
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using UnityEngine.UI;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Represent player behaviour for multiplayer.
	/// </summary>
	public class MultiplayerPlayerBehaviour : ActorBehaviour
    {
        /// <summary>
        /// Keeps the object returned by HealthBar.Show so the pointer-leave handler hides that same
        /// bar; it is not cleared afterwards.
        /// </summary>
        private GameObject mHealthBarObject;
        private bool mIsShieldActivated;

        public Player Player {
            // Null when the actor is not a Player, because the cast uses as.
            get { return mActor as Player; }
        }

        #region Behaviour implementation
        
        public override void Initialize(Actor theActor)
        {
            base.Initialize(theActor);
            
            // Without an InteractiveElement in the children, no attack or hover handlers get
            // wired.
            var interactiveElement = GetComponentInChildren<InteractiveElement>();
            if (interactiveElement != null) {
                interactiveElement.PostAction = OnPlayerAttack;
                interactiveElement.PointerEnterEvent += OnPointerEnter;
                interactiveElement.PointerLeaveEvent += OnPointerLeave;
            }
        }

        public override bool IsShieldActivated()
        {
            return mIsShieldActivated;
        }

        public void SetShieldActivated(bool state)
        {
            mIsShieldActivated = state;
        }

        #endregion

        #region Player commands handlers
        
        // entry point for attack. attacking by mouse
        private bool OnPlayerAttack()
        {
            var player = Player;
            // Refuses the attack for non-Player actors and for allies of the session's local
            // player.
            if (player == null || Kernel.GameSession.Actors.Player.IsAlly(player)) {
                return false;
            }

            return true;
        }

        #endregion

        #region EventHandlers

        private void OnPointerEnter()
        {
            if (mHpOwner != null && mHpOwner.ValidTarget) {
                // Other entity types get no health bar.
                switch (mHpOwner.EntityType) {
                    case EntityType.Actor:
                    case EntityType.Building:
                    case EntityType.Creature:
                        mHealthBarObject = HealthBar.Show(mHpOwner);
                        break;
                }
            }
        }

        private void OnPointerLeave()
        {
            if (mHealthBarObject != null) {
                HealthBar.Hide(mHealthBarObject);
            }
        }        

        #endregion
    }
}
