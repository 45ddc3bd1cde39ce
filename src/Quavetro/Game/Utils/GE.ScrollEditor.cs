/*
 * Edits the scroll list taken from Kernel.GameBalance.Scrolls. Each entry draws an image field
 * keyed by its id, then an editable id and a scroll type.
 */
using Engine.Common;

using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    /// <summary>
    /// - name
    /// </summary>
    public class GEScrolls : GEBaseItems<Scroll>
    {
        public const string Name = "Scrolls";

        /// <summary>
        /// - constructor
        /// </summary>
		public GEScrolls() : base("Scrolls")
        {
			mList = Kernel.GameBalance.Scrolls;
			mTitle = Name;
        } //GEScrolls

        /// <summary>
        /// - draw list template
        /// </summary>
        public override void DrawItem(Scroll theScroll, int theIndex)
        {
            // The image is looked up by the id as it stands before the id field below can change
            // it during this draw.
            ItemImageField(theScroll.Id);

            ((IOwnerId<string>)theScroll).Id = Field<string>("Scroll Id", theScroll.Id);
            theScroll.ScrollType = FieldEnum<ScrollType>("type", theScroll.ScrollType);
        } //DrawItem
    } //GEScrolls
} //Quavetro.Game.Utils
