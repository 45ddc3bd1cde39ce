/*
 * Edits the balance weapon list in place: the constructor binds Kernel.GameBalance.Weapons, and
 * DrawItem writes each edited field back, drawing the effect and the characteristics through
 * shared helpers.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GEWeapons : GEBaseItems<Weapon>
    {
        public const string Name = "Weapons";
        /// <summary>
        /// Passed by ref to the characteristics drawer on each draw; it starts at -1.
        /// </summary>
        protected int mModificatorIndex = -1;

        public GEWeapons() : base(Name)
        {
            mList = Kernel.GameBalance.Weapons;
            mTitle = Name;
        }

        public override void DrawItem(Weapon theItem, int theIndex)
        {
            // Drawn from the id before the id field, so an edited id shows its new image on the
            // next draw.
            ItemImageField(theItem.Id);
            ((Engine.Common.IOwnerId<string>)theItem).Id = Field("ID", theItem.Id);
            theItem.Type = FieldEnum("Type", theItem.Type);
            theItem.AttackType = FieldEnum("Attack Type", theItem.AttackType);
            theItem.AmmunitionType = FieldEnum("Ammunition Type", theItem.AmmunitionType);
            theItem.Range = Field("Range", theItem.Range);
            theItem.PostfixId = Field("Postfix Id", theItem.PostfixId);
            theItem.EffectId = GEEffect.FieldEffect(this, "Effect", theItem.EffectId);
            // The key gets the row index, giving each weapon its own key, e.g. index 3 gives
            // "WpMd3".
            GERpgCharacteristics.DrawCharacteristcis(this, theItem.Charactersitics, ref mModificatorIndex,
                "Characteristics", "WpMd" + theIndex);
        }
    }
}
