/*
 * Shows a tip at a castle door. On top of the base conditions, the player's controller must not be
 * turned and the door must exist and be closed. The player must also be alive, and the castle must
 * exist.
 */
using Quavetro.Game.Buildings;
using Quavetro.Game.Entities;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    public class CastleDoorSceneTip : SceneTip
    {
        [UnityEngine.SerializeField]
        [Engine.Attributes.FieldName("Door View")]
        private BaseDoor mDoorView = null;

        [UnityEngine.SerializeField]
        [Engine.Attributes.FieldName("Castle View")]
        private CastleBehaviour mCastleView = null;

        protected override bool CheckConditions()
        {
            if (!base.CheckConditions())
            {
                return false;
            }

            if (mPlayerBehaviour != null && mPlayerBehaviour.Controller != null && mPlayerBehaviour.Controller.Turned)
            {
                return false;
            }

            if (mDoorView == null || mDoorView.Opened)
            {
                return false;
            }

            Players.Player player = mPlayerBehaviour != null ? mPlayerBehaviour.Player : null;
            if (player == null || !player.Alive)
            {
                return false;
            }

            Castle castle = mCastleView != null ? mCastleView.Castle : null;
            if (castle == null)
            {
                return false;
            }

            // The castle qualifies if it lies on the player's land or its Hp is zero or below. A
            // fallen castle outside the player's land still passes.
            return (player.OwnsLand(castle.Land) || castle.Hp <= 0);
        }
    }
}
