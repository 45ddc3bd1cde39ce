/*
 * Gathers the item-related editors into one GEUnion: the general item list first, then armor sets,
 * armor, ammunition, weapons, castle weapons, potions, sigils and pets, followed by lamps,
 * scrolls, traps and creature boxes.
 */
using Quavetro.Game.GameEditor;
namespace Quavetro.Game.Utils
{
    public class GEItemUnion : GEUnion
    {
        public GEItemUnion(string name) : 
            base(name)
        {
        }
        
        protected override void InitializeEditors()
        {
            // The editors are held in the order they are added here.
            editors.Add(new GEItems());
            editors.Add(new GEArmorSets());
            editors.Add(new GEArmors());
            editors.Add(new GEAmmumitions());
            editors.Add(new GEWeapons());
            editors.Add(new GECastleWeapons());
            editors.Add(new GEPotions());
            editors.Add(new GESigil());
            editors.Add(new GEPets());
            
            editors.Add(new GELamps());
            editors.Add(new GEScrolls());
            editors.Add(new GETraps());
            editors.Add(new GECreatureBoxes());
        }
    }

}
