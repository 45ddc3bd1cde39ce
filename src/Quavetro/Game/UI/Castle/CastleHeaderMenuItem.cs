/*
 * Sets the menu item's description text id from the citadel's material, using the material's
 * integer value as an index into a per-material id array. A missing castle or an out-of-range
 * value clears it to an empty id.
 */
using UnityEngine;

namespace Quavetro.Game.UI.Castle
{
    public class CastleHeaderMenuItem : CastleMenuItem
    {
        [SerializeField] private string[] mDescriptionIds;

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            var aDescriptionId = string.Empty;
            if (mCastle != null)
            {
                var aMaterial = (int)mCastle.Citadel.Material;
                if (mDescriptionIds != null && 0 <= aMaterial && aMaterial < mDescriptionIds.Length)
                {
                    aDescriptionId = mDescriptionIds[aMaterial];
                }
            }
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.TextId = aDescriptionId;
            }
        }
    }
}
