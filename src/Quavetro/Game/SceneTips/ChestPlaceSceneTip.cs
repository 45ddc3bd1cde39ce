/*
 * Shows a tip at a chest place only while the base conditions pass and the linked chest exists but
 * has not yet been created.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    public class ChestPlaceSceneTip : SceneTip
    {
        [FieldName("Chest View")]
        [SerializeField]
        private ChestBehaviour mChestView = null;

        protected override bool CheckConditions()
        {
            if (!base.CheckConditions())
            {
                return false;
            }
            return (mChestView != null && mChestView.Chest != null && !mChestView.Chest.Created);
        }
    }
}
