/*
 * Editor panel for the pets in the game balance. The constructor binds the inherited list to
 * Kernel.GameBalance.Pets, and DrawItem shows a pet's image, ID, effect and prefab name, writing
 * each returned field value back.
 */
using Engine.Common;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.GameEditor
{
    public class GEPets : GEBaseItems<Pet>
    {
        public const string Name = "Pets";
            
        public GEPets() : base("Pets")
        {
            mList = Kernel.GameBalance.Pets;
            mTitle = Name;
        }

        public override void DrawItem(Pet thePet, int theIndex)
        {          
            ItemImageField(thePet.Id);
            ((IOwnerId<string>)thePet).Id = Field("ID", thePet.Id);
            thePet.EffectId = GEEffect.FieldEffect(this, "Effect", thePet.EffectId);
            thePet.PrefabName = Field("Prefab Name", thePet.PrefabName);
        }
    }
}
