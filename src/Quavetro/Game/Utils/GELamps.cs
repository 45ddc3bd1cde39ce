/*
 * Editor page for the lamp list in Kernel.GameBalance.Lamps, drawing each lamp's icon, its id set
 * through IOwnerId<string>, and its action radius.
 */
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GELamps : GEBaseItems<Lamp>
    {
        public const string Name = "Lamps";

        public GELamps() :
            base("Lamps")
        {
            mList = Kernel.GameBalance.Lamps;
            mTitle = Name;
        }

        /// <summary>
        /// Only the id and the radius are edited here.
        /// </summary>
        public override void DrawItem(Lamp theLamp, int theIndex)
        {
            ItemImageField(theLamp.Id);
            ((Engine.Common.IOwnerId<string>)theLamp).Id = Field("Lamp Id", theLamp.Id);
            theLamp.Radius = Field("Action Radius", theLamp.Radius);
        }
    }
}
