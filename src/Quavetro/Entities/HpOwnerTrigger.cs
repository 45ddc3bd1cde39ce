/*
 * Shows a health bar while the pointer hovers over this element, but only when it is
 * action-enabled and its HpOwner is a valid actor, building or creature target. The object
 * returned by HealthBar.Show is kept so that OnPointerLeave can hand the same bar back to
 * HealthBar.Hide.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI;

namespace Quavetro.Entities
{
	public class HpOwnerTrigger : InteractiveElement
	{
        protected HpOwner           mHpOwner            = null;
        /// <summary>
        /// Holds the bar created on pointer enter; null whenever no bar is shown.
        /// </summary>
        protected GameObject        mHealthBarObject    = null;

        public override void OnPointerEnter()
        {
            base.OnPointerEnter();

            if (ActionEnable && mHpOwner != null && mHpOwner.ValidTarget)
            {
                // Any other entity type falls through the switch, so no bar is shown for it.
                switch(mHpOwner.EntityType)
                {
                    case EntityType.Actor:
                    case EntityType.Building:
                    case EntityType.Creature:
                        {
                            mHealthBarObject = HealthBar.Show(mHpOwner);
                        }
                        break;
                }
            }
        }

        public override void OnPointerLeave()
        {
            base.OnPointerLeave();

            if (mHealthBarObject != null)
            {
                HealthBar.Hide(mHealthBarObject);
            }

            // Cleared in every case so that a second leave without a new enter does not hide the
            // bar again.
            mHealthBarObject = null;
        }
    }
}
