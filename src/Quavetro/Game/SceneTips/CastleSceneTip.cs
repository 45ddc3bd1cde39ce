using Engine.Attributes;
using Quavetro.Game.Buildings;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    public class CastleSceneTip : SceneTip
    {
        public enum Mode
        {
            /// <summary>
            /// Shows when castle citadel level is 0 (you need to create)
            /// </summary>
            Create = 0,
            /// <summary>
            /// Shows when castle citadel level is greter than 0 and hp is full (upgrade)
            /// </summary>
            Upgrade = 1,
            /// <summary>
            /// Shows when castle citadel level is greater than 0 and hp is not full
            /// </summary>
            Repair = 2
        }

        [UnityEngine.SerializeField]
        [FieldName("Castle View")]
        private CastleBehaviour mCastleView = null;

        [UnityEngine.SerializeField]
        [FieldName("Mode")]
        private Mode mMode = Mode.Create;

        protected override bool CheckConditions()
        {
            if (!base.CheckConditions())
            {
                return false;
            }

            // Hidden while the controller reports Turned. A missing player behaviour or controller
            // skips this check.
            if (mPlayerBehaviour != null && mPlayerBehaviour.Controller != null && mPlayerBehaviour.Controller.Turned)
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

            // Unlike the door tip, this tip always requires the player to own the castle's land.
            if (!player.OwnsLand(castle.Land))
            {
                return false;
            }

            switch (mMode)
            {
                case Mode.Create:
                    // The level comes from the citadel, while the hp checks below use the castle
                    // itself.
                    return (castle.Citadel.Level == 0);

                case Mode.Upgrade:
                    return (castle.Citadel.Level > 0 && castle.IsFullHp);

                case Mode.Repair:
                    return (castle.Citadel.Level > 0 && !castle.IsFullHp);
            }

            // Reached only for a Mode value outside the three listed.
            return false;
        }
    }
}
