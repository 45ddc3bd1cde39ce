/*
 * Editor list page, titled "Creatures", for the game balance's creature boxes.
 */
using Quavetro.Game.Settings;
using Engine.Common;

namespace Quavetro.Game.Utils
{
    public class GECreatureBoxes : GEBaseItems<CreatureBox>
    {
        public const string Name = "Creatures";

        public GECreatureBoxes() : base(Name)
        {
            mList = Kernel.GameBalance.CreatureBoxes;
            mTitle = Name;
        }

        public override void DrawItem(CreatureBox theCreatureBox, int theIndex)
        {
            // Each row shows the box's image, then edits its item id and creature id.
            ItemImageField(theCreatureBox.Id);
            ((IOwnerId<string>)theCreatureBox).Id = Field("Item Id", theCreatureBox.Id);
            theCreatureBox.CreatureId = Field("Creature Id", theCreatureBox.CreatureId);
        }
    }
}
