/*
 * Editor page for the flora groups in Kernel.GameBalance.Flora; each group is keyed by a location
 * and holds plant packs that refer by id to plants in Kernel.GameBalance.Plants. The GEList base
 * draws the group list and calls DrawItem for each group, which shows the group's plant packs as a
 * nested list inside a foldout.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEFlora : GEList<FloraGroup>
    {
        /// <summary>
        /// Selected index of the nested plant pack list, shared by every group.
        /// </summary>
        private int mGroupIndex;
        private PlantsSetings mPlants;
        private FloraSettings mFlora;

        public GEFlora(string name)
            : base(name)
        {
            mFlora = Kernel.GameBalance.Flora;
            // The flora settings object itself is the FloraGroup list handed to the GEList base.
            mList = mFlora;
            mPlants = Kernel.GameBalance.Plants;
            mTitle = "Locations";
        }

        public override void DrawUI()
        {
            mFlora.FileVersion = Field("FileVersion", mFlora.FileVersion);
            base.DrawUI();
        }

        /// <summary>
        /// The location enum is stored through the IOwnerId&lt;ushort&gt; Id, cast to ushort.
        /// </summary>
        public override void DrawItem(FloraGroup theGroup, int theIndex)
        {
            ((Engine.Common.IOwnerId<ushort>)theGroup).Id = (ushort)FieldEnum("Location", theGroup.Location);
            theGroup.IsAutoGrid = Field("Auto grid generate", theGroup.IsAutoGrid);
            
            bool folder;
            // The group index in the keys "FG" and "PP" gives each group its own foldout and list
            // state.
            Foldout("Plants", "FG" + theIndex, out folder);
            if (folder)
            {
                IndentLevel++;
                DrawIList<PlantPack, byte>(theGroup, ref mGroupIndex,
                    PlantPackDrawer, GetPlantPackName, "PP" + theIndex);
                IndentLevel--;
            }
        }

        /// <summary>
        /// Label reads "id count prefab type", with prefab from the plant's first level; an unknown
        /// plant id leaves prefab and type empty.
        /// </summary>
        private string GetPlantPackName(PlantPack thePlantPack, int theIndex)
        {
            var plant = mPlants.Get(thePlantPack.Id);
            var cd = plant != null ? plant.PlantType.ToString() : string.Empty;
            var level = plant != null ? plant.Levels[0] : null;
            var npn = level != null ? level.NormalPrefabName : string.Empty;
            return thePlantPack.Id + " " + thePlantPack.Count + " " + npn + " " + cd;
        }
        
        private void PlantPackDrawer(PlantPack thePlantPack, int theIndex)
        {
            thePlantPack.Id = Field("Plant Id", thePlantPack.Id);
            thePlantPack.Count = Field("Plant Count", thePlantPack.Count);
        }

        protected override string GetItemName(FloraGroup theItem)
        {
            return theItem.Location.ToString();
        }
        
    }
}
