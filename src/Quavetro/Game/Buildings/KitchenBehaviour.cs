/*
 * Links a kitchen view to the current land's kitchen workshop and, after the shared refresh, sets
 * the action button and two parts by level.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Buildings
{
    public class KitchenBehaviour : WorkshopBehaviour
    {
        public KitchenBehaviour()
        {
        }

        protected override Workshop GetWorkshop()
        {
            var group = (mGameSession != null) ? mGameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand) : null;
            return (group != null) ? group.Kitchen : null;
        }

        public override void Refresh()
        {
            // The base refresh runs first, so the settings below apply after it.
            base.Refresh();
            // Thresholds stack: level 4 shows the button and hides part 0 but leaves part 1;
            // nothing here hides the button or shows a part again.
            if (Level >= 1)
            {
                mActionButton.gameObject.SetActive(true);
                if (Level >= 2)
                {
                    mParts[0].gameObject.SetActive(false);
                    if (Level >= 6)
                    {
                        mParts[1].gameObject.SetActive(false);
                    }
                }
            }

            if (Level == 1)
            {
                mActionButton.gameObject.SetActive(true);
            }

            if (Level == 2)
            {
                mParts[0].gameObject.SetActive(false);
            }

            if (Level == 6)
            {
                mParts[1].gameObject.SetActive(false);
            }
        }
    }
}
