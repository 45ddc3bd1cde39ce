/*
 * Edits the castle weapon list from the game balance: DrawItem shows each weapon's image, id,
 * range, reload time and ammo type, then its characteristics through GERpgCharacteristics.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.GameEditor;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine;
using Engine.Localization;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GECastleWeapons : GEBaseItems<CastleWeapon>
    {
        public const string Name = "Castle Weapons";

        /// <summary>
        /// Starts at -1 and is shared by every weapon, since the same field is passed by ref for
        /// each one.
        /// </summary>
        private int mModificatorIndex = -1;

        public GECastleWeapons() : base(GECastleWeapons.Name)
        {
            mList = Kernel.GameBalance.CastleWeapons;
            mTitle = GECastleWeapons.Name;
        }

        public override void DrawItem(CastleWeapon theWeapon, int theIndex)
        {
            ItemImageField(theWeapon.Id);
            ((Engine.Common.IOwnerId<string>)theWeapon).Id = Field("ID", theWeapon.Id);
            // The Range value is shown under the label "Destination".
            theWeapon.Range = Field("Destination", theWeapon.Range);
            theWeapon.ReloadTime = Field("Reload time", theWeapon.ReloadTime);
            theWeapon.AmmoType = FieldEnum("Ammo type", theWeapon.AmmoType, true);

            GERpgCharacteristics.DrawCharacteristcis(this, theWeapon.Charactersitics, ref mModificatorIndex, "Characteristics", "CwMd"+theIndex);
        }
    }
}
