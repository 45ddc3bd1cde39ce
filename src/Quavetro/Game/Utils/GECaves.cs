/*
 * Edits the caves in the game balance, writing back each cave's id, prefab name, point level and
 * chest flag.
 */
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GECaves : GESortedList<string, Cave>
    {
        public GECaves(string name) : base(name)
        {
            mList = Kernel.GameBalance.Caves;
            mTitle = "Caves";
        }

        /// <summary>
        /// List entries read as id then quoted prefab, e.g. id "c1" with prefab "Rock" gives c1
        /// 'Rock'.
        /// </summary>
        protected override string GetItemName(Cave theItem) => $"{theItem.Id} '{theItem.PrefabName}'";

        public override void DrawItem(Cave theItem, int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theItem).Id = Field("Cave Id", theItem.Id);
            theItem.PrefabName = Field("Prefab Name", theItem.PrefabName);
            theItem.PointLevel = Field("Point Level", theItem.PointLevel);
            theItem.IsChest = Field("Is Chest", theItem.IsChest);
        }
    }
}
