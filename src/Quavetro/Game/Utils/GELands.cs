using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    /// <summary>
    /// Edits the land list from the shared game balance, which is sorted by a ushort key.
    /// </summary>
    public class GELands : GESortedList<ushort, LandDesc>
    {
        public GELands(string name) : base(name)
        {
            mList = Kernel.GameBalance.Lands;
            mTitle = "Lands";
        }

        protected override string GetItemName(LandDesc theItem)
        {
            // Each row is labelled with the land's Land value converted to text.
            return $"{theItem.Land}";
        }

        public override void DrawItem(LandDesc theLandDesc, int theIndex)
        {
            // Only the drought duration, entered in hours, can be edited for each land.
            theLandDesc.DroughtDuration = Field("Drought Duration (Hours)", theLandDesc.DroughtDuration);
        }
    }
}
