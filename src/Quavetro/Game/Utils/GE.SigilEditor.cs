/*
 * Edits the sigil list taken from Kernel.GameBalance.Sigils. Each entry draws an image field keyed
 * by its id, then an editable id and its experience cost.
 */
using Quavetro.Game.Settings;


using Engine.Common;

namespace Quavetro.Game.Utils
{
    /// <summary>
    /// - name
    /// </summary>
    public class GESigil : GEBaseItems<Sigil>
    {
        public const string Name = "Sigils";

        /// <summary>
        /// - constructor
        /// </summary>
		public GESigil() : base("Sigils")
        {
			mList = Kernel.GameBalance.Sigils;
			mTitle = Name;
        } //GESigil

        /// <summary>
        /// - draw list template
        /// </summary>
        public override void DrawItem(Sigil theSigil, int theIndex)
        {
            // The image uses the id read before the ID field below can change it during this draw.
            ItemImageField(theSigil.Id);
            ((IOwnerId<string>)theSigil).Id = Field<string>("ID", theSigil.Id);
            theSigil.ExpCost = Field<int>("Exp cost", theSigil.ExpCost);
        } //DrawItem
    } //GESigil
} //Quavetro.Game.Utils
