/*
 * Edits the balance trophy list in place: the constructor binds the shared list from
 * Kernel.GameBalance, and DrawItem writes each edited field back, storing the chosen creature type
 * as the trophy's int id too.
 */
using System;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GETrophies : GESortedList<int, Trophy>
    {
        public const string Name = "Trophies";

        public GETrophies() : base(Name)
        {
            mList = Kernel.GameBalance.Trophies;
            mTitle = Name;
        }
        
        protected override string GetItemName(Trophy theItem)
        {
            // Labels entries by creature type alone, so two trophies with one type show the same
            // label.
            return string.Format("{0}", theItem.CreatureType.ToString());
        }

        public override void DrawItem(Trophy theItem, int theIndex)
        {
            ((Engine.Common.IOwnerId<int>)theItem).Id = (int)FieldEnum<CreatureType>("Creature Type", theItem.CreatureType);
            theItem.CreatureCount   = Field("Creature Count", theItem.CreatureCount);
        }
    }
}
