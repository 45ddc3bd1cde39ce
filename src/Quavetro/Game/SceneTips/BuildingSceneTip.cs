using Engine.Attributes;
using Quavetro.Game.Buildings;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    public class BuildingSceneTip : SceneTip
    {
        /// <summary>
        /// The three modes split on level and hp, so for a given building at most one mode matches.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Shows when upgrade building level is 0 (you need to create)
            /// </summary>
            Create = 0,
            /// <summary>
            /// Shows when upgrade building is greate than 0 and hp is full
            /// </summary>
            Use = 1,
            /// <summary>
            /// Shows when upgrade building is greate than 0 and hp is not full
            /// </summary>
            Repair = 2
        }

        [UnityEngine.SerializeField]
        [FieldName("Building View")]
        private BuildingBehaviour mBuildingView = null;

        [UnityEngine.SerializeField]
        [FieldName("Mode")]
        private Mode mMode = Mode.Create;

        protected override bool CheckConditions()
        {
            if (!base.CheckConditions())
            {
                return false;
            }

            // Hidden while the controller reports Turned. If the player behaviour or controller is
            // missing, this check is skipped.
            if (mPlayerBehaviour != null && mPlayerBehaviour.Controller != null && mPlayerBehaviour.Controller.Turned)
            {
                return false;
            }

            Players.Player player = mPlayerBehaviour != null ? mPlayerBehaviour.Player : null;
            if (player == null || !player.Alive)
            {
                return false;
            }

            Building building = mBuildingView != null ? mBuildingView.Building : null;
            if (building == null)
            {
                return false;
            }

            // The tip appears only for buildings on land the player owns.
            if (!player.OwnsLand(building.Land))
            {
                return false;
            }

            switch (mMode)
            {
                case Mode.Create:
                    return (building.Level == 0);

                case Mode.Use:
                    return (building.Level > 0 && building.IsFullHp);

                case Mode.Repair:
                    return (building.Level > 0 && !building.IsFullHp);
            }

            // Reached only for a Mode value outside the three listed, for example an integer cast
            // to Mode.
            return false;
        }
    }
}
