/*
 * Editor panel for the potions in the game balance. The constructor binds the inherited list to
 * Kernel.GameBalance.Potions, and DrawItem shows each potion's image and edits its ID and effect,
 * assigning each returned value back.
 */
using Engine.Common;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.GameEditor
{
    public class GEPotions : GEBaseItems<Potion>
    {
        public const string Name = "Potions";
            
        public GEPotions() : base("Potions")
        {
            mList = Kernel.GameBalance.Potions;
            mTitle = Name;
        }

        public override void DrawItem(Potion thePotion, int theIndex)
        {            
            ItemImageField(thePotion.Id);
            ((IOwnerId<string>)thePotion).Id = Field("ID", thePotion.Id);
            thePotion.EffectId = GEEffect.FieldEffect(this, "Effect", thePotion.EffectId);
        }
    }
}
